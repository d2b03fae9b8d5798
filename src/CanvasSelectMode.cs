/*
 * Lists the game modes to pick from. Each button is paired with a mode by index, filled with that
 * mode's scores and placed 7 units to the right. When the panel shows, the buttons slide to x 0
 * one after another.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class CanvasSelectMode : CanvasNewGame {

    public ButtonSelectMode[] buttons;
         
    /// <summary>
    /// Buttons are matched to these modes by array index, so buttons must hold at most four
    /// entries, in this order.
    /// </summary>
    readonly GameController.GameMode[] gameModes = new GameController.GameMode[] {
        GameController.GameMode.Classic,
        GameController.GameMode.CanRotate,
        GameController.GameMode.Hard,
        GameController.GameMode.Bomb
    };

    protected override void Awake()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;

        showAnchor = PopUpAnchor.None;
        hideAnchor = PopUpAnchor.None;

        base.Awake();
    }

    public override void Start () {
        base.Start();

        for (int i = 0; i < buttons.Length; i++)
        {
            ButtonSelectMode button = buttons[i];
            button.LoadData(gameModes[i], isHex);
            Vector3 buttonPos = button.transform.position;
            buttonPos.x += 7;
            button.transform.position = buttonPos;
        }

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public override void DidShowPanelMain()
    {
        for (int i = 0; i < buttons.Length; i++) {
            // The delays grow by 0.175 seconds per button: 0.25, 0.425, 0.6 and 0.775 seconds for
            // four buttons.
            buttons[i].transform.DOMoveX(0, 0.35f).SetDelay(0.25f + i * 0.175f);

        }
    }

    public override void HidePanelMain()
    {
        // From the tutorial scene, closing goes to the main menu scene instead of hiding the
        // panel.
        if (SceneManager.GetActiveScene().name == VersionConfig.SCENE_TUTORIAL) {

            GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_MAIN_MENU_NAME);

        } else {
            base.HidePanelMain();
        }
        
    }


}
