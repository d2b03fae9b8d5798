/*
 * Main menu screen whose button handlers set the shared board size, game mode and hex flag. Each
 * handler then opens a mode-selection, shop, settings or popup prefab or changes scene, and logs
 * an analytics event. A static instance is set in Start and cleared in OnDestroy. The static
 * showSelectModes flag lets other code ask the next menu to open square mode selection after 0.5
 * s. Start also hands the settings button's height to CanvasMainMenuPopUp, so its panel appears at
 * that level.
 */
using DG.Tweening;
using Firebase.Analytics;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

public class CanvasMainMenu : CanvasGame
{
    public Button buttonDailyMode, buttonWatchAd;
    /// <summary>
    /// Stays at zero until the first locked message is placed; after that it holds that message's
    /// on-screen position.
    /// </summary>
    Vector3 orgPos = Vector3.zero;

    /// <summary>
    /// The new keyword hides the inherited instance field, so CanvasMainMenu.instance refers only
    /// to this menu.
    /// </summary>
    new public static CanvasMainMenu instance;
    /// <summary>
    /// Read once by Start and then reset, so one request applies to a single menu load.
    /// </summary>
    public static bool showSelectModes = false;

    public Canvas canvasMoreSettings;
    public GameObject panelDisable;
    public GameObject messageDailyModeLocked;

    public override void Start()
    {
        instance = this;

        if (VersionConfig.USING_COLOR_BACKGROUND)
        {
            GameObject b = GameObject.Find("background");
            b.SetActive(false);

            ThemeModeController.UpdateThemMode();
        }

        if (buttonWatchAd != null)
        {
            // The ad button is shown only if a rewarded ad is already loaded when the menu starts;
            // Update does not check again.
            if (GoogleMobileAdsDemoScript.instance.IsRewardAdsLoaded())
            {
                buttonWatchAd.gameObject.SetActive(true);
            }
            else
            {
                buttonWatchAd.gameObject.SetActive(false);
            }
        }

        GameObject buttonSettings = GameObject.Find("ButtonSettings");
        if (buttonSettings)
        {
            // Stored in a static field that CanvasMainMenuPopUp.Start reads, so the popup must
            // start after this for its panel to line up.
            CanvasMainMenuPopUp.yPanel = buttonSettings.transform.position.y;
        }

        if (showSelectModes)
        {
            showSelectModes = false;
            // Invoke by name calls the private ShowSelectModesSquare after 0.5 s.
            Invoke("ShowSelectModesSquare", 0.5f);
        }

        FirebaseAnalytics.SetCurrentScreen("Home", "");
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        instance = null;
    }

    public static void ShowCanvasReceivedMagicHats()
    {
        GameObject g = Resources.Load("Prefab/CanvasAddMagicHat") as GameObject;
        GameObject.Instantiate(g);
    }

    public void ShowMessageDailyModeLocked()
    {
        GameObject msgPrefab = Resources.Load("Prefab/MessageDailyModeLocked") as GameObject;
        messageDailyModeLocked = Instantiate(msgPrefab);
        messageDailyModeLocked.transform.SetParent(transform);
        messageDailyModeLocked.GetComponent<Image>().SetNativeSize();
        messageDailyModeLocked.transform.localScale = Vector3.one;
        // A y at or below zero counts as not yet recorded, so only the first message sets orgPos.
        if (orgPos.y <= 0)
        {
            orgPos = messageDailyModeLocked.transform.position;
        }
        // Starting one screen height above the resting point makes the message slide down into
        // view over 0.5 s.
        Vector3 offPos = orgPos + new Vector3(0,
            Screen.height);
        messageDailyModeLocked.transform.position = offPos;
        messageDailyModeLocked.SetActive(true);
        messageDailyModeLocked.transform.DOMove(orgPos, 0.5f);
        // Each message removes itself, not the newer one that the field may hold by then.
        GameObject message = messageDailyModeLocked;
        // After a 3 s delay this second tween moves the message back off screen and then destroys
        // it.
        messageDailyModeLocked.transform.DOMove(offPos, 0.5f).SetDelay(3).OnComplete(
            delegate ()
            {
                Destroy(message);
            }
        );

    }

    void DestroyMessageDailyModeLocked()
    {
        // Destroys whichever message the field holds now and clears the field.
        Destroy(messageDailyModeLocked);
        messageDailyModeLocked = null;
    }

    public void ButtonPlayHex()
    {
        ButtonPlay(true);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_hex"); FirebaseTracker.LogPressButton("home_play_hex");
    }

    public void ButtonPlayDoubleCross()
    {
        GameData.GetSharedGamedata().isHex = false;

        // Double cross always uses a 7×7 square board.
        Board.matrixWidth = Board.matrixHeight = 7;

        GameController.gameMode = GameController.GameMode.DoubleCross;

        ThemeModeController.InitCurrentSkin();

        GlobalServices.shareInstance.ChangeScene(VersionConfig.SCENE_GAME_1010_NAME);

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_double_cross");
        FirebaseTracker.LogPressButton("home_play_double_cross");
    }

    public void ButtonPlayNow()
    {
        // Starts a classic square game on the default DELTA_SIZE board.
        Board.matrixWidth = Board.matrixHeight = VersionConfig.DELTA_SIZE;
        CanvasNewGame.LoadGameScene(false, GameController.GameMode.Classic);
    }

    void ShowSelectModesSquare()
    {
        ShowSelectModes();
    }

    /// <summary>
    /// isHex picks the hex or square mode-selection prefab. Being static, it can be called without
    /// a menu instance.
    /// </summary>
    public static void ShowSelectModes(bool isHex = false)
    {
        GameObject canvasPrefab = null;

        if (isHex)
        {
            canvasPrefab = Resources.Load("Prefab/CanvasSelectModeHexFW") as GameObject;
        }
        else
        {
            canvasPrefab = Resources.Load("Prefab/CanvasSelectModeSquareFW") as GameObject;
        }

        GameObject.Instantiate(canvasPrefab);
    }

    public void ButtonPlay(bool isHex)
    {
        ShowSelectModes(isHex);
        // The event name includes the current board width. For example, after
        // ButtonPlay1010WithSize(8) it ends in home_click_play_1010_8.
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_play_1010_" + Board.matrixWidth);
    }

    public void ButtonLeader()
    {
        GlobalServices.shareInstance.ShowLeaderboardUI();
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_leaderboard"); FirebaseTracker.LogPressButton("home_leaderboard");
    }

    public void ButtonSettings()
    {
        GameObject canvasPrefab = Resources.Load("Prefab/CanvasSelectSkin") as GameObject;
        GameObject.Instantiate(canvasPrefab);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_settings"); FirebaseTracker.LogPressButton("home_settings");
    }

    public void ButtonMoreSettings()
    {
        // The assigned canvas is used if set, otherwise the popup prefab's Canvas. Instantiating
        // that component clones its whole GameObject.
        Canvas popupCanvas = canvasMoreSettings;
        if (popupCanvas == null)
        {
            GameObject popupPrefab = Resources.Load("Prefab/CanvasMoreSettingsPopup") as GameObject;
            popupCanvas = popupPrefab.GetComponent<Canvas>();
        }

        GameObject.Instantiate(popupCanvas);

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_more_settings"); FirebaseTracker.LogPressButton("home_more_settings");
    }

    public void ButtonRate()
    {
        Application.OpenURL("market://details?id=" + Application.identifier);
        // Marks the rate-us step as done in PlayerPrefs as soon as the store page is opened.
        PlayerPrefs.SetInt(GlobalServices.KEY_DID_RATE_US, 1);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_rate"); FirebaseTracker.LogPressButton("home_rate");
    }

    public void ButtonNoAds()
    {
        // When ads are already off, the purchase is not offered and a native alert says so
        // instead.
        if (GameData.GetSharedGamedata().isAdmobEnable)
        {
            GlobalServices.shareInstance.inAppPurchaser.BuyRemoveAds();
            FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_remove_ads"); FirebaseTracker.LogPressButton("home_remove_ads");
        }
        else
        {
            MobileNativePopups.OpenAlertDialog(Application.productName, "All ads removed!", "OK", () =>
            {
            });
        }
    }

    public void ButtonPlay1010WithSize(int size)
    {
        // Sets both dimensions, so the chosen square board is size × size.
        Board.matrixWidth = Board.matrixHeight = size;
        ButtonPlay(false);
    }

    public void ButtonToogleDayNight()
    {
        bool isDay = ThemeModeController.ToogleThemeMode();
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_select_day_mode_" + isDay.ToString());
        FirebaseTracker.LogPressButton("home_skin_day_" + isDay);
    }

    public void ButtonShowTutorial()
    {
        GlobalServices.shareInstance.ChangeScene("TutorialScene");
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_tutorial"); FirebaseTracker.LogPressButton("home_tutorial");
    }

    public void ButtonWatchAds()
    {
        GoogleMobileAdsDemoScript.instance.ShowRewardAds(delegate (bool onRewardVideoWatched)
        {
            if (onRewardVideoWatched)
            {
                // The max is made inclusive, so min 2 and max 5 grant 2 to 5 hats. Hats are given
                // only when the video was fully watched.
                GlobalServices.shareInstance.AddRewardedMagicHats(Random.Range(FirebaseRemoteConfig.magicHatMinReward, FirebaseRemoteConfig.magicHatMaxReward + 1));
            }
        });
        // Hidden right away, whatever the ad's outcome, so one menu visit offers one reward.
        buttonWatchAd.gameObject.SetActive(false);

        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_reward_ads"); FirebaseTracker.LogPressButton("home_watch_reward_ads");
    }

    public void ButtonShop()
    {
        GameObject canvasPrefab = GlobalServices.shareInstance.canvasShopPrefab;
        GameObject.Instantiate(canvasPrefab);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_shop"); FirebaseTracker.LogPressButton("home_shop");
    }

    public void ButtonShopSubscription()
    {
        GameObject canvasPrefab = GlobalServices.shareInstance.canvasShopSubscriptionPrefab;
        GameObject.Instantiate(canvasPrefab);
        FirebaseTracker.LogEventOldFirebase(VersionConfig.PREFIX + "home_click_shop_subscription"); FirebaseTracker.LogPressButton("home_supscription");
    }
}
