/*
 * Daily mode game over popup. It slides in through the base flow, shows a time-up message when the
 * static flag is set, plays the game over sound once shown, and returns to the main menu.
 */
using UnityEngine;

using UnityEngine.UI;



using DG.Tweening;

using Firebase.Analytics;





//daily mode

public class CanvasGameOverDailyMode : CanvasGame
{
	public Text textMessage;

    /// <summary>
    /// Must be set before Start runs to take effect.
    /// </summary>
    public static bool isTimeUp;

	public override void Start()
    {
        base.Start();
		if (isTimeUp)
        {
			textMessage.text = "TIME UP!";
        }

		FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "daily_gov");
	}

	// Update is called once per frame
	void Update () {
	
	}

	public override void DidShowPanelMain()
	{
		AudioManager.PlaySound (AudioManager.Instance().gameOver);
	}

	public void ButtonOK()
    {
		GlobalServices.shareInstance.ChangeScene("MainMenuScene");
    }
}
