/*
 * Mode-selection screen for square or hex games. Each mode button may show an interstitial,
 * records the mode and calls LoadGameScene, which sets the shared hex flag, mode and skin and then
 * changes scene. The chosen mode is kept in a field, so DidHidePanelMain can load it again when
 * the panel closes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CanvasNewGame : CanvasGame
{
    public Button buttonHard;

    /// <summary>
    /// Inspector flag that picks both the scene to load and the hex or square part of event names.
    /// </summary>
    public bool isHex = false;

    public Button[] modeButtons;

    /// <summary>
    /// None means no mode has been picked yet; LoadGameScene ignores None.
    /// </summary>
    private GameController.GameMode gameMode = GameController.GameMode.None;

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    void Update()
    {
    }

    public override void ShowPanelMain()
    {
        base.ShowPanelMain();
    }

    public override void HidePanelMain()
    {
        base.HidePanelMain();

    }

    string GetGameName()
    {
        if (isHex)
        {
            return "hex";
        }

        return "square";
    }

    public void ButtonClassic()
    {
        ShowInterstitial();
        gameMode = GameController.GameMode.Classic;
        LoadGameScene(isHex, gameMode);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_classic"); FirebaseTracker.LogPressButton("home_play" + GetGameName() + "_classic");
    }

    public void ButtonBombMode()
    {
        ShowInterstitial();

        gameMode = GameController.GameMode.Bomb;
        LoadGameScene(isHex, gameMode);

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_bomb");
        FirebaseTracker.LogPressButton("home_play" + GetGameName() + "_bomb");
    }

    public void ButtonHardMode()
    {
        ShowInterstitial();

        gameMode = GameController.GameMode.Hard;
        LoadGameScene(isHex, gameMode);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_hard"); FirebaseTracker.LogPressButton("home_play" + GetGameName() + "_hard");
    }

    public void ButtonRotateMode()
    {
        ShowInterstitial();
        gameMode = GameController.GameMode.CanRotate;
        LoadGameScene(isHex, gameMode);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_rotate"); FirebaseTracker.LogPressButton("home_play" + GetGameName() + "_rotate");
    }

    public void ButtonTimeMode()
    {
        ShowInterstitial();
        gameMode = GameController.GameMode.TimeMode;
        LoadGameScene(isHex, gameMode);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_" + GetGameName() + "_time"); FirebaseTracker.LogPressButton("home_play" + GetGameName() + "_time");
    }

    void ShowInterstitial()
    {
        // An ad is only considered while a square or hex game controller exists and its game is
        // not over.
        if ((GameController.instance != null && (GameController.gameState != GameController.GameState.GameOver)) ||
            (GameControllerHex.instance != null && (GameControllerHex.gameState != GameController.GameState.GameOver)))
        {
            GameData sharedGameData = GameData.GetSharedGamedata();
            if (sharedGameData.isAdmobEnable && sharedGameData.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription())
            {
                // rand is 1..100, so intersReplayPercent works as a percent chance: 25 shows an ad
                // on rolls 1–25.
                int rand = Random.Range(1, 101);
                if (rand <= FirebaseRemoteConfig.intersReplayPercent)
                {
                    GlobalServices.shareInstance.admob.ShowInterstitial();
                }
            }
        }
    }

    public override void DidHidePanelMain()
    {
        base.DidHidePanelMain();
        // Loads the recorded mode on close; if none was picked, gameMode stays None and nothing
        // loads.
        LoadGameScene(isHex, gameMode);
    }

    public static void LoadGameScene(bool isHexVal, GameController.GameMode gameModeVal)
    {
        // Asking for the mode a live controller is already running returns without reloading the
        // scene.
        if (GameController.instance != null && gameModeVal == GameController.gameMode)
        {
            return;
        }

        if (GameControllerHex.instance != null && gameModeVal == GameControllerHex.gameMode)
        {
            return;
        }

        // None leaves the scene and the hex flag unchanged.
        if (gameModeVal != GameController.GameMode.None)
        {
            // The hex flag is written to shared GameData first, and the branch below reads it
            // back.
            GameData.GetSharedGamedata().isHex = isHexVal;
            if (GameData.GetSharedGamedata().isHex)
            {
                // Hex games record the mode on GameControllerHex; square ones record it on
                // GameController.
                GameControllerHex.gameMode = gameModeVal;
                ThemeModeController.InitCurrentSkin();
                GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_GAME_HEX_NAME);
            }
            else
            {
                // The square path resets the board to DELTA_SIZE × DELTA_SIZE, replacing any size
                // set earlier. The hex path leaves the size untouched.
                Board.matrixWidth = Board.matrixHeight = VersionConfig.DELTA_SIZE;
                GameController.gameMode = gameModeVal;
                ThemeModeController.InitCurrentSkin();
                GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_GAME_1010_NAME);
            }
        }
    }
}
