/*
 * Runs the in-game pause screen: while it is open, the running game's item canvas is hidden and
 * the game is paused, and closing it brings the items back and resumes. The shared isHex flag
 * picks the hex or the square controller for each step. Restart, home and a plain close each roll
 * a chance for an interstitial ad, gated by the ad flags and by the player having no subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasPause : CanvasGame
{
    public Button buttonRestart;
    public Button buttonSelectModes;

    protected override void Awake()
    {
        base.Awake();

        GetComponent<Canvas>().worldCamera = Camera.main;

        // Items stay hidden while the pause screen is up; DidHidePanelMain turns them back on.
        if (GameData.GetSharedGamedata().isHex)
            GameControllerHex.instance.canvasItems.gameObject.SetActive(false);
        else
            GameController.instance.canvasItems.gameObject.SetActive(false);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();

        // Without a square controller instance, the button locks below are skipped.
        if (GameController.instance == null)
            return;

        if (GameController.gameMode == GameController.GameMode.DailyMode)
        {
            if (buttonRestart)
            {
                // Daily mode cannot be restarted, and transition None keeps the disabled button
                // from showing any pressed or highlight tint.
                buttonRestart.transition = Selectable.Transition.None;
                buttonRestart.interactable = false;
            }
        }

        if (GameController.gameMode == GameController.GameMode.DoubleCross ||
        GameController.gameMode == GameController.GameMode.DailyMode)
        {
            if (buttonSelectModes)
            {
                buttonSelectModes.transition = Selectable.Transition.None;
                buttonSelectModes.interactable = false;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public override void DidShowPanelMain()
    {
        base.DidShowPanelMain();

        // Pausing after the base show step keeps the game stopped while the panel is on screen.
        PauseGame();
    }

    public void RestartGame()
    {
        // Hiding first runs the close ad roll in HidePanelMain, so one restart can roll for two
        // interstitials: that one and the replay roll below.
        HidePanelMain();

        if (GameData.GetSharedGamedata().isHex)
            GameControllerHex.instance.RestartGame();
        else
            GameController.instance.RestartGame();

        // The replay ad is considered only when ShowRateUs returns false.
        if (!GlobalServices.shareInstance.ShowRateUs())
        {
            //ads
            GameData gameconfig = GameData.GetSharedGamedata();
            // Random.Range with int bounds excludes its maximum, giving 1 to 100. With
            // intersReplayPercent 30, values 1 to 30 pass, a 30% chance; a value of 0 never shows
            // an ad and 100 always does.
            if (gameconfig.isAdmobEnable && gameconfig.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription()
            && Random.Range(1, 100 + 1) <= FirebaseRemoteConfig.intersReplayPercent)
            {
                GlobalServices.shareInstance.admob.ShowInterstitial();
            }
        }
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "pause_click_restart");
        FirebaseTracker.LogPressButton("pause_restart");
    }

    public void BackToHome()
    {
        // The scene change is requested before the ad roll and before the scores are saved through
        // the controller that matches isHex.
        GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_MAIN_MENU_NAME);

        //ads
        GameData gameconfig = GameData.GetSharedGamedata();
        if (gameconfig.isAdmobEnable && gameconfig.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription()
        && Random.Range(1, 100 + 1) <= FirebaseRemoteConfig.intersHomePercent)
        {
            GlobalServices.shareInstance.admob.ShowInterstitial();
        }

        //scores
        if (gameconfig.isHex)
            GameControllerHex.instance.SaveScores();
        else
            GameController.instance.SaveScores();

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "pause_click_back_home");
        FirebaseTracker.LogPressButton("pause_home");
    }

    public void ButtonBuyMagicHat()
    {
        GlobalServices.shareInstance.inAppPurchaser.Buy3MagicHats();
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "magic_hat_menu_click_buy");
        FirebaseTracker.LogPressButton("pause_buy_hats");
    }

    public void ButtonShowShopNow()
    {
        Instantiate(GlobalServices.shareInstance.canvasShopPrefab);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "magic_hat_menu_click_shop_now");
        FirebaseTracker.LogPressButton("pause_shop");
    }

    public void ButtonShowSelectModes()
    {
        CanvasMainMenu.ShowSelectModes(GameData.GetSharedGamedata().isHex);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "pause_click_select_modes");
        FirebaseTracker.LogPressButton("pause_select_mode");
    }

    public override void DidHidePanelMain()
    {
        //enable current scene items
        if (GameData.GetSharedGamedata().isHex)
            GameControllerHex.instance.canvasItems.gameObject.SetActive(true);
        else
            GameController.instance.canvasItems.gameObject.SetActive(true);

        // Items are re-enabled and the game resumed before the base hide step runs.
        ResumeGame();
        base.DidHidePanelMain();
    }

    public override void HidePanelMain()
    {
        //ads
        GameData gameconfig = GameData.GetSharedGamedata();
        if (gameconfig.isAdmobEnable && gameconfig.isAdmobEnableTemp && !SubscriptionChecker.HasSupscription()
        && Random.Range(1, 100 + 1) <= FirebaseRemoteConfig.intersPausePercent)
        {
            GlobalServices.shareInstance.admob.ShowInterstitial();
        }
        base.HidePanelMain();
    }
}
