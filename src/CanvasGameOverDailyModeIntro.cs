/*
 * Daily mode intro popup. Its OK button sets up a square daily board, switches to the game scene,
 * and stores when the next daily round is due.
 */
using UnityEngine;

using UnityEngine.UI;



using DG.Tweening;

using Firebase.Analytics;

using System;





//daily mode

public class CanvasGameOverDailyModeIntro : CanvasGame
{
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ButtonOK()
    {
        Board.matrixWidth = Board.matrixHeight = VersionConfig.DELTA_SIZE;
        GameData.GetSharedGamedata().isHex = false;
        GameController.gameMode = GameController.GameMode.DailyMode;
        GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_GAME_1010_NAME);

        // Stores the next local midnight, from DateTime.ToBinary, as a string.
        DateTime tomorrow = System.DateTime.Now.AddDays(1);
        DateTime nextMidnight = new DateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day);

        PlayerPrefs.SetString(DailyModeButton.keyTime, nextMidnight.ToBinary() + "");
    }
}
