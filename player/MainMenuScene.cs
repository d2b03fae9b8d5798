// The main menu scene and the menu's prefabs (mode pickers, settings, skins, shop, rewards, messages).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the main menu scene and registers a factory for each menu popup. Each factory creates
    /// its canvas and components from code and returns the root GameObject.
    /// </summary>
    public static class MainMenuScene
    {
        /// <summary>
        /// Public path constants; Register uses them, so other code that uses them gets the same
        /// key.
        /// </summary>
        public const string ShopSubscriptionPath = "Prefab/CanvasShopSubscription";
        public const string PopupWatchAdsTempPath = "Prefab/CanvasPopupConfirmWatchAds";
        public const string PopupWatchAdsX2Path = "Prefab/CanvasPopupConfirmWatchAdsX2";

        /// <summary>
        /// Registers one scene and thirteen prefab factories. Several factories share code: the
        /// square and hex mode pickers use SelectMode with a flag, both shops use Shop&lt;T&gt;,
        /// and the three daily messages use Message.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene(VersionConfig.SCENE_MAIN_MENU_NAME, BuildScene);
            EngineHost.RegisterPrefab("Prefab/CanvasSelectModeSquareFW", () => SelectMode(false));
            EngineHost.RegisterPrefab("Prefab/CanvasSelectModeHexFW", () => SelectMode(true));
            EngineHost.RegisterPrefab("Prefab/CanvasMoreSettingsPopup", MoreSettings);
            EngineHost.RegisterPrefab("Prefab/CanvasSelectSkin", SelectSkin);
            EngineHost.RegisterPrefab("Prefab/CanvasShop FW", () => Shop<CanvasShop>("CanvasShop FW"));
            EngineHost.RegisterPrefab(ShopSubscriptionPath, () => Shop<CanvasShopSubscription>("CanvasShopSubscription"));
            EngineHost.RegisterPrefab("Prefab/CanvasAddMagicHat", AddMagicHat);
            EngineHost.RegisterPrefab("Prefab/CanvasLoadingProgress", LoadingProgress);
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeLocked", () => Message("MessageDailyModeLocked", "Play a game to unlock the daily challenge"));
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeLockedNew", () => Message("MessageDailyModeLockedNew", "Play a game to unlock the daily challenge"));
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeUnlocked", () => Message("MessageDailyModeUnlocked", "Daily challenge unlocked!"));
            EngineHost.RegisterPrefab(PopupWatchAdsTempPath, WatchAdsTemp);
            EngineHost.RegisterPrefab(PopupWatchAdsX2Path, WatchAdsX2);
        }

        private static void BuildScene()
        {
            BootScene.MainCamera();
            Canvas canvas = Build.Canvas("CanvasMainMenu");
            CanvasMainMenu menu = canvas.gameObject.AddComponent<CanvasMainMenu>();
            // The main menu canvas is flagged as a camera canvas, the same default that Popup
            // gives its popups.
            menu.cameraCanvas = true;
            Transform panel = Build.Ui("PanelMain", canvas.transform).transform;
            menu.panelMain = panel.gameObject;

            // ButtonPlay is wired by method name through Build.Call with the argument false,
            // unlike the delegates the next buttons receive.
            Build.Call(Build.Button(panel, "ButtonPlay"), menu, "ButtonPlay", false);
            Build.Button(panel, "ButtonPlayHex", menu.ButtonPlayHex);
            Build.Button(panel, "ButtonPlayDoubleCross", menu.ButtonPlayDoubleCross);
            // Only the settings button gets a local position here, (0, -3, 0) inside the panel.
            Build.Button(panel, "ButtonSettings", menu.ButtonMoreSettings).transform.localPosition = new Vector3(0, -3, 0);
            Build.Button(panel, "ButtonSkin", menu.ButtonSettings);
            Build.Button(panel, "ButtonShop", menu.ButtonShop);
            Build.Button(panel, "ButtonTutorial", menu.ButtonShowTutorial);
            // The menu keeps the watch-ad button; the other plain buttons are not stored.
            menu.buttonWatchAd = Build.Button(panel, "ButtonWatchAd", menu.ButtonWatchAds);

            // Each of these buttons gets its script and click through Function, so their event
            // keys become "home_ButtonRate", "home_ButtonRemoveAds" and "home_ButtonLeaderboard".
            Function<ButtonRate>(panel, "ButtonRate");
            Function<ButtonRemoveAds>(panel, "ButtonRemoveAds");
            Function<ButtonLeaderboard>(panel, "ButtonLeaderboard");
            GamePrefabs.Share<ButtonShareTwitter>(panel, "ButtonShareTwitter", false);
            // The Facebook button is built by hand rather than through Function because its script
            // also needs the hat count label.
            Button shareFacebook = Build.Button(panel, "ButtonShareFacebook");
            ButtonShareFacebook facebook = shareFacebook.gameObject.AddComponent<ButtonShareFacebook>();
            facebook.textNumHats = Build.Label(shareFacebook.transform, "TextNumHats");
            shareFacebook.onClick.AddListener(facebook.OnClick);

            // The gift script is given its button and four child visuals before Build.Art runs.
            // The watch-video image starts hidden, and the click calls ReceiveGift.
            Button gift = Build.Button(panel, "ButtonGift");
            ButtonGift buttonGift = gift.gameObject.AddComponent<ButtonGift>();
            buttonGift.button = gift;
            buttonGift.imageGift = Build.Ui("ImageGift", gift.transform).AddComponent<Image>();
            buttonGift.textCountdown = Build.Label(gift.transform, "TextGiftCountdown");
            buttonGift.imageWatchVideo = Build.Ui("ImageWatchVideo", gift.transform).AddComponent<Image>();
            buttonGift.imageWatchVideo.gameObject.SetActive(false);
            buttonGift.imageHaveGiftNoti = Build.Ui("ImageHaveGift", gift.transform).AddComponent<Image>();
            Build.Art(buttonGift);
            gift.onClick.AddListener(buttonGift.ReceiveGift);
            gift.gameObject.AddComponent<GiftAnimation>();

            // The daily button is stored on both the menu and its DailyModeButton. The countdown
            // label sits inside its own background object.
            Button daily = Build.Button(panel, "ButtonDailyMode");
            menu.buttonDailyMode = daily;
            DailyModeButton dailyMode = daily.gameObject.AddComponent<DailyModeButton>();
            dailyMode.button = daily;
            dailyMode.textDailyCountDownBgr = Build.Ui("DailyCountDownBgr", daily.transform);
            dailyMode.textDailyCountDown = Build.Label(dailyMode.textDailyCountDownBgr.transform, "TextDailyCountDown");
            dailyMode.halo = Build.Ui("Halo", daily.transform);
            Build.Art(dailyMode);
            daily.onClick.AddListener(dailyMode.ButtonDailyMode);

            Transform hat = Build.Ui("MagicHat", panel).transform;
            // The menu's hat counter gets the same TextMagicHat script as the game scene's
            // counter.
            Build.Ui("TextNumHat", hat, "TextNumHat").AddComponent<Text>().gameObject.AddComponent<TextMagicHat>();
        }

        /// <summary>A button whose ButtonFunction script is its onClick.</summary>
        private static T Function<T>(Transform parent, string name) where T : ButtonFunction
        {
            // Creates the button, adds the script, sets the event key to "home_" plus the button
            // name, and wires the script's OnClick. MoreSettings and Shop call this too, so their
            // keys also start with "home_", for example "home_ButtonWatchRewardAds".
            Button button = Build.Button(parent, name);
            T function = button.gameObject.AddComponent<T>();
            function.firebaseEventKey = "home_" + name;
            button.onClick.AddListener(function.OnClick);
            return function;
        }

        /// <summary>The frame of a CanvasGame popup: a camera canvas with a dark background and the main panel.</summary>
        private static T Popup<T>(string name, bool cameraCanvas = true) where T : CanvasGame
        {
            // The popup frame has a background object with an Image and a main panel. Both are
            // direct children of the canvas, with the background made first. Callers add their
            // content under panelMain.
            Canvas canvas = Build.Canvas(name);
            T popup = canvas.gameObject.AddComponent<T>();
            popup.cameraCanvas = cameraCanvas;
            popup.panelBgr = Build.Ui("PanelBgr", canvas.transform);
            popup.panelBgr.AddComponent<Image>();
            popup.panelMain = Build.Ui("PanelMain", canvas.transform);
            return popup;
        }

        /// <summary>
        /// Builds one card per mode from the parallel names and handlers arrays, so the two arrays
        /// must stay the same length and in the same order. Cards sit at y = 3 - 2i, giving 3, 1,
        /// -1 and -3.
        /// </summary>
        private static GameObject SelectMode(bool isHex)
        {
            CanvasSelectMode canvas = Popup<CanvasSelectMode>(isHex ? "CanvasSelectModeHexFW" : "CanvasSelectModeSquareFW");
            canvas.isHex = isHex;
            Transform panel = canvas.panelMain.transform;
            string[] names = { "Classic", "Rotate", "Hard", "Bomb" };
            UnityAction[] handlers = { canvas.ButtonClassic, canvas.ButtonRotateMode, canvas.ButtonHardMode, canvas.ButtonBombMode };
            canvas.buttons = new ButtonSelectMode[names.Length];
            canvas.modeButtons = new Button[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                Button button = Build.Button(panel, "ButtonMode" + names[i], handlers[i]);
                // For i = 3 (Bomb) the y position is 3 - 6 = -3, which is why the time button
                // below sits at -4.5.
                button.transform.localPosition = new Vector3(0, 3 - 2 * i, 0);
                ButtonSelectMode mode = button.gameObject.AddComponent<ButtonSelectMode>();
                mode.imageHoverBorder = Build.Ui("HoverBorder", button.transform).AddComponent<Image>();
                mode.imageHoverBorder.gameObject.SetActive(false);
                mode.imageModeName = Build.Ui("ModeName " + names[i], button.transform).AddComponent<Image>();
                mode.imageButtonPlay = Build.Ui("ButtonPlay", button.transform).AddComponent<Image>();
                mode.textScore = Build.Label(button.transform, "TextScore " + names[i]);
                mode.textHighscore = Build.Label(button.transform, "TextHighscore " + names[i]);
                Build.Art(mode);
                // Each card's mode-name sprite comes from "Art/ModeName" plus its name, for
                // example "Art/ModeNameRotate".
                mode.imageModeName.sprite = Resources.Load<Sprite>("Art/ModeName" + names[i]);
                mode.imageButtonPlay.sprite = Resources.Load<Sprite>("Art/ButtonPlay");
                canvas.buttons[i] = mode;
                canvas.modeButtons[i] = button;
            }
            // Index 2 in the names array is "Hard", so this field is the hard mode's button.
            canvas.buttonHard = canvas.modeButtons[2];
            if (!isHex)
            {
                // Time mode is a square mode of its own, past the four cards that CanvasSelectMode slides in.
                Build.Button(panel, "ButtonModeTime", canvas.ButtonTimeMode).transform.localPosition = new Vector3(0, -4.5f, 0);
            }
            // The close button hides the main panel through HidePanelMain.
            Build.Button(panel, "ButtonClose", canvas.HidePanelMain);
            return canvas.gameObject;
        }

        /// <summary>
        /// Unlike the other popups, this one does not use Popup. Its buttons sit in PanelButtons,
        /// and the sound and music toggles live on the canvas itself.
        /// </summary>
        private static GameObject MoreSettings()
        {
            Canvas canvas = Build.Canvas("CanvasMoreSettingsPopup");
            CanvasMainMenuPopUp popup = canvas.gameObject.AddComponent<CanvasMainMenuPopUp>();
            popup.panelButtonsObj = Build.Ui("PanelButtons", canvas.transform);
            Transform panel = popup.panelButtonsObj.transform;
            SoundMusicToogle toggles = canvas.gameObject.AddComponent<SoundMusicToogle>();
            toggles.imgButtonToogleSound = Build.Button(panel, "ButtonSound", toggles.ToogleSound).image;
            toggles.imgButtonToogleMusic = Build.Button(panel, "ButtonMusic", toggles.ToogleMusic).image;
            // Without CHANGE_SKIN no day/night button is made, and imgButtonToogleDayNight is left
            // unassigned.
            if (VersionConfig.CHANGE_SKIN)
            {
                toggles.imgButtonToogleDayNight = Build.Button(panel, "ButtonDayNight", toggles.ToogleDayNight).image;
            }
            Build.Art(toggles);
            Button vibration = Build.Button(panel, "ButtonVibration");
            ButtonVibration vibrate = vibration.gameObject.AddComponent<ButtonVibration>();
            Build.Art(vibrate);
            vibration.onClick.AddListener(vibrate.OnClick);
            Build.Button(panel, "ButtonRemoveAds", popup.ButtonRemoveAds);
            // Both share buttons call a method by name with the hashtag constant. Each then gets a
            // "Hat" child holding a label.
            toggles.buttonFb = Build.Call(Build.Button(panel, "ButtonFb"), toggles, "ShareFacebook", VersionConfig.SHARE_SOCIAL_HASHTAG);
            toggles.buttonTwitter = Build.Call(Build.Button(panel, "ButtonTwitter"), toggles, "ShareTwitter", VersionConfig.SHARE_SOCIAL_HASHTAG);
            Build.Label(Build.Ui("Hat", toggles.buttonFb.transform).transform, "Text");
            Build.Label(Build.Ui("Hat", toggles.buttonTwitter.transform).transform, "Text");
            Function<ButtonRate>(panel, "ButtonRate");
            Function<ButtonLeaderboard>(panel, "ButtonLeaderboard");
            Build.Button(panel, "ButtonClose", popup.ButtonClose);
            return canvas.gameObject;
        }

        /// <summary>
        /// Four skin buttons. Each calls ButtonSelect by name with its own index 0 to 3, and each
        /// has a "Colour" image child.
        /// </summary>
        private static GameObject SelectSkin()
        {
            Canvas canvas = Build.Canvas("CanvasSelectSkin");
            CanvasSelectSkin skin = canvas.gameObject.AddComponent<CanvasSelectSkin>();
            skin.mainPanel = Build.Ui("MainPanel", canvas.transform);
            skin.mainPanel.AddComponent<Image>();
            skin.buttons = new Button[4];
            for (int i = 0; i < skin.buttons.Length; i++)
            {
                // The index is passed through Build.Call, and the loop bound comes from the array
                // length.
                Button button = Build.Call(Build.Button(skin.mainPanel.transform, "ButtonSkin" + i), skin, "ButtonSelect", i);
                Build.Ui("Colour", button.transform).AddComponent<Image>();
                skin.buttons[i] = button;
            }
            Build.Button(skin.mainPanel.transform, "ButtonBack", skin.ButtonBack);
            return canvas.gameObject;
        }

        /// <summary>
        /// Builds a shop on the Popup frame with cameraCanvas set to false: four hat buttons, a
        /// remove-ads button, a hidden "Ads removed" label and a close button.
        /// </summary>
        private static GameObject Shop<T>(string name) where T : CanvasShop
        {
            T shop = Popup<T>(name, false);
            Transform panel = shop.panelMain.transform;
            shop.buyHatButtons = new ButtonShop[4];
            for (int i = 0; i < 4; i++)
            {
                shop.buyHatButtons[i] = ShopButton(panel, "ButtonBuy" + i);
            }
            shop.removeAdsButton = ShopButton(panel, "ButtonBuyRemoveAds");
            shop.textAdsRemoved = Build.Label(panel, "TextAdsRemoved", "Ads removed");
            shop.textAdsRemoved.gameObject.SetActive(false);
            Build.Button(panel, "ButtonClose", shop.HidePanelMain);
            // The test is exact type equality, so CanvasShopSubscription does not get the
            // subscription details, the reward video button or the temporary ad-removal panel.
            if (typeof(T) == typeof(CanvasShop))
            {
                Build.Button(panel, "ButtonSubscriptionDetails", shop.ButtonSubcriptionDetails);
                ButtonWatchRewardAds watch = Function<ButtonWatchRewardAds>(panel, "ButtonWatchRewardAds");
                // The video button's hat count label is a child of that button.
                watch.textNumHat = Build.Label(watch.transform, "TextNumHatVideo");
                // The temporary ad removal: the offer with its watch button, or the time left.
                PanelRemoveAdsTemp temp = Build.Ui("PanelRemoveAdsTemp", panel).AddComponent<PanelRemoveAdsTemp>();
                temp.textMessage = Build.Label(temp.transform, "TextRemoveAdsTemp");
                temp.textTime = Build.Label(temp.transform, "TextRemoveAdsTempTime");
                temp.textProgress = Build.Label(temp.transform, "TextRemoveAdsTempProgress");
                temp.buttonWatchAds = Build.Button(temp.transform, "ButtonWatchAdsTemp", temp.WatchAds);
            }
            return shop.gameObject;
        }

        private static ButtonShop ShopButton(Transform parent, string name)
        {
            Button button = Build.Button(parent, name);
            ButtonShop shop = button.gameObject.AddComponent<ButtonShop>();
            // The price label's name includes the button's name, for example "TextPrice
            // ButtonBuy0".
            shop.text = Build.Label(button.transform, "TextPrice " + name);
            return shop;
        }

        private static GameObject AddMagicHat()
        {
            CanvasAddMagicHat popup = Popup<CanvasAddMagicHat>("CanvasAddMagicHat");
            Transform panel = popup.panelMain.transform;
            popup.hatGift = Build.Ui("HatGift", panel);
            popup.textNumHat = Build.Label(popup.hatGift.transform, "TextNumHatReceived");
            popup.textNumHatCurrent = Build.Label(panel, "TextNumHatCurrent");
            // The halo and gift button arrays are set to empty arrays rather than left null.
            popup.hatGiftHalos = new Image[0];
            popup.giftButtons = new Button[0];
            popup.imageChestHalo = Build.Ui("ChestHalo", panel).AddComponent<Image>();
            popup.particle = Build.Child<ParticleSystem>(panel, "Particle");
            popup.buttonClaimX2 = Build.Button(panel, "ButtonClaimX2", popup.ButtonClaimX2);
            popup.buttonOK = Build.Button(panel, "ButtonOK", popup.ButtonOK);
            // Both claim buttons start hidden; the animation event named below is what shows them.
            popup.buttonClaimX2.gameObject.SetActive(false);
            popup.buttonOK.gameObject.SetActive(false);
            // ChestTweens gets the chest and its back and front images, which are children of the
            // chest.
            ChestTweens tweens = popup.gameObject.AddComponent<ChestTweens>();
            tweens.chest = Build.Ui("Chest", panel).transform;
            tweens.chestBack = Build.Ui("ChestBack", tweens.chest).AddComponent<Image>().transform;
            tweens.chestFront = Build.Ui("ChestFront", tweens.chest).AddComponent<Image>().transform;
            // The chest clip's event shows the claim buttons once the chest has opened.
            Animator animator = popup.gameObject.AddComponent<Animator>();
            animator.AddEvent("", 1f, "ShowClaimButtons");
            return popup.gameObject;
        }

        private static GameObject LoadingProgress()
        {
            // Only a canvas with a "Loading..." label.
            Canvas canvas = Build.Canvas("CanvasLoadingProgress");
            Build.Label(canvas.transform, "TextLoading", "Loading...");
            return canvas.gameObject;
        }

        /// <summary>A sliding message: an Image with its text.</summary>
        private static GameObject Message(string name, string text)
        {
            // The message has no parent, a 5 x 1.5 size, an Image and a child label; the three
            // daily messages differ only in name and text.
            GameObject go = Build.Ui(name, null);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(5f, 1.5f);
            go.AddComponent<Image>();
            Build.Label(go.transform, "Text", text);
            return go;
        }

        private static GameObject WatchAdsTemp()
        {
            CanvasPopupConfirmWatchAds popup = Popup<CanvasPopupConfirmWatchAds>("CanvasPopupConfirmWatchAds");
            Transform panel = popup.panelMain.transform;
            popup.textMessage = Build.Label(panel, "TextMessage");
            popup.textProgress = Build.Label(panel, "TextProgress");
            // The confirm button is kept as buttonTurnOffAds; the close button is not stored.
            popup.buttonTurnOffAds = Build.Button(panel, "ButtonTurnOffAds", popup.ButtonConfirmOnClicked);
            Build.Button(panel, "ButtonClose", popup.ButtonCloseOnClicked);
            return popup.gameObject;
        }

        private static GameObject WatchAdsX2()
        {
            // Uses the plain CanvasPopupConfirm with fixed message text; none of its buttons or
            // labels are stored on the popup.
            CanvasPopupConfirm popup = Popup<CanvasPopupConfirm>("CanvasPopupConfirmWatchAdsX2");
            Transform panel = popup.panelMain.transform;
            Build.Label(panel, "TextMessage", "Watch a video to double your magic hats?");
            Build.Button(panel, "ButtonConfirm", popup.ButtonConfirmOnClicked);
            Build.Button(panel, "ButtonClose", popup.ButtonCloseOnClicked);
            return popup.gameObject;
        }
    }
}
