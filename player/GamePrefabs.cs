// The game scenes' prefabs built in code: tiles, blocks, bombs, dots, popups, messages and particles.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Factories keyed by path. Each registered lambda builds a new object when EngineHost asks for
    /// that key. The keys here must match the strings passed to EngineHost.Prefab elsewhere.
    /// </summary>
    public static class GamePrefabs
    {
        public const string Tile = "Scene/Tile";
        public const string TileIce = "Scene/TileIce";
        public const string TextPointsAdd = "Scene/TextPointsAdd";
        public const string SmileFace = "Scene/SmileFace";
        public const string Block = "Scene/Block";
        public const string Bomb = "Scene/Bomb";
        public const string LineHoz = "Scene/LineHoz";
        public const string LineVer = "Scene/LineVer";
        public const string TileHex = "Scene/TileHex";
        public const string BlockHex = "Scene/BlockHex";
        public const string CanvasTutorial = "Prefab/CanvasTutorial";
        public const string CanvasTutorialDoubleCross = "Scene/CanvasTutorialDoubleCross";
        public const string LightEffect = "Scene/LightEffect";
        public const string ShowRanking = "Scene/CanvasShowRanking";
        public const string ShowNoti = "Prefab/CanvasShowNoti";
        public const string YourRanking = "Prefab/CanvasYourRanking";

        public static void Register()
        {
            // A square tile starts with the sprite at "Skin Shape/1010/0_0"; TileHex below uses
            // the Hex equivalent.
            EngineHost.RegisterPrefab(Tile, () => MakeTile("Tile", "Skin Shape/1010/0_0"));
            EngineHost.RegisterPrefab(TileIce, MakeTileIce);
            EngineHost.RegisterPrefab(TextPointsAdd, () => Txt(null, "TextPointsAdd", "+0").gameObject);
            EngineHost.RegisterPrefab(SmileFace, MakeSmileFace);
            // Inside this class, Block, Bomb, Tile, TileHex, BlockHex and SmileFace are the string
            // constants above, so the component types need the global:: prefix.
            EngineHost.RegisterPrefab(Block, () => MakeBlock<global::Block>("Block", Tile));
            EngineHost.RegisterPrefab(Bomb, MakeBomb);
            EngineHost.RegisterPrefab(LineHoz, () => Sprite(null, "LineHoz").gameObject);
            EngineHost.RegisterPrefab(LineVer, () => Sprite(null, "LineVer").gameObject);
            EngineHost.RegisterPrefab(TileHex, () => MakeTile("TileHex", "Skin Shape/Hex/0_0"));
            EngineHost.RegisterPrefab(BlockHex, () => MakeBlock<global::BlockHex>("BlockHex", TileHex));
            EngineHost.RegisterPrefab("Prefab/TileDots", () => MakeDots("TileDots"));
            EngineHost.RegisterPrefab("Prefab/TileDots2", () => MakeDots("TileDots2"));
            EngineHost.RegisterPrefab("Prefab/Particle System Ice Explosion", MakeIceExplosion);
            // Only the hat and video variants pass true, which builds CanvasGameOverContinue with
            // the continue panel. The plain variant gets CanvasGameOver only.
            EngineHost.RegisterPrefab("Prefab/CanvasGameOver", () => MakeGameOver("CanvasGameOver", false));
            EngineHost.RegisterPrefab("Prefab/CanvasGameOverUseHat", () => MakeGameOver("CanvasGameOverUseHat", true));
            EngineHost.RegisterPrefab("Prefab/CanvasGameOverWatchVideo", () => MakeGameOver("CanvasGameOverWatchVideo", true));
            EngineHost.RegisterPrefab("Prefab/CanvasPause", MakePause);
            EngineHost.RegisterPrefab("Prefab/CanvasMagicHatTutorial", MakeMagicHatTutorial);
            EngineHost.RegisterPrefab("Scene/CanvasBuyMagicHat", MakeBuyMagicHat);
            EngineHost.RegisterPrefab("Prefab/PopupMagicHatAdd", MakePopupMagicHatAdd);
            EngineHost.RegisterPrefab("Prefab/PopupBoardClearedBonus", () => WorldMessage("PopupBoardClearedBonus", "BOARD CLEARED! +1000"));
            EngineHost.RegisterPrefab("Prefab/CanvasGameOverDailyMode FW", MakeDailyGameOver);
            EngineHost.RegisterPrefab("Prefab/CanvasGameOverDailyModeIntro FW", MakeDailyIntro);
            EngineHost.RegisterPrefab("Prefab/CanvasGameOverDailyModeWon FW", MakeDailyWon);
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeRuleFW", () => WorldMessage("MessageDailyModeRule", "Clear all the ice before the time runs out!"));
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeBeginFW", () => WorldMessage("MessageDailyModeBegin", "GO!"));
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeAllClearedFW", () => WorldMessage("MessageDailyModeAllCleared", "ALL ICE CLEARED!"));
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeTimeUp", () => WorldMessage("MessageDailyModeTimeUp", "TIME UP!"));
            EngineHost.RegisterPrefab("Prefab/MessageDailyModeNoMoves", () => WorldMessage("MessageDailyModeNoMoves", "NO MORE MOVES!"));
            EngineHost.RegisterPrefab(CanvasTutorial, () => MakeTutorial("CanvasTutorial"));
            EngineHost.RegisterPrefab(CanvasTutorialDoubleCross, () => MakeTutorial("CanvasTutorialDoubleCross"));
            EngineHost.RegisterPrefab(LightEffect, () => Img(null, "LightEffect").gameObject);
            EngineHost.RegisterPrefab(ShowRanking, MakeShowRanking);
            EngineHost.RegisterPrefab(ShowNoti, MakeShowNoti);
            EngineHost.RegisterPrefab(YourRanking, MakeYourRanking);
        }

        // ---- shared pieces, also used by the scene builders ----

        /// <summary>An object with a RectTransform of the given size.</summary>
        public static GameObject UI(string name, Transform parent, float width = 100, float height = 100)
        {
            GameObject go = Build.Obj(name, parent);
            // Adding a RectTransform replaces the object's Transform. Width and height are in the
            // parent's units: pixels on a 1080 x 1920 canvas, world units on the world-space
            // pieces.
            RectTransform rt = go.AddComponent<RectTransform>();
            rt.sizeDelta = new Vector2(width, height);
            return go;
        }

        public static Text Txt(Transform parent, string name, string text = "")
        {
            // Every text is 600 x 80, whatever its content.
            Text t = UI(name, parent, 600, 80).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Img(Transform parent, string name)
        {
            Image image = UI(name, parent).AddComponent<Image>();
            // The object's name doubles as the sprite path. Renaming an object changes which
            // sprite it loads, and a missing resource leaves the sprite null.
            image.sprite = Resources.Load<Sprite>("Sprites/" + name);
            return image;
        }

        /// <summary>A button with its image, a caption text child and the handler that the scene gives its onClick.</summary>
        public static Button Btn(Transform parent, string name, string caption = null, UnityAction onClick = null)
        {
            Image image = Img(parent, name);
            Button button = image.gameObject.AddComponent<Button>();
            button.targetGraphic = image;
            // Without a caption, the button has no "Text" child. Share relies on this to make
            // "Hat" child 0.
            if (caption != null)
            {
                Txt(button.transform, "Text", caption);
            }
            if (onClick != null)
            {
                // The handler is attached when the button is built. It is bound to the instance
                // passed in, which is the popup script created just before.
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static SpriteRenderer Sprite(Transform parent, string name, string sprite = null)
        {
            SpriteRenderer sr = Build.Obj(name, parent).AddComponent<SpriteRenderer>();
            // The ?? binds looser than +, so this is sprite ?? ("Sprites/" + name). Example:
            // Sprite(null, "LineHoz") loads "Sprites/LineHoz".
            sr.sprite = Resources.Load<Sprite>(sprite ?? "Sprites/" + name);
            return sr;
        }

        /// <summary>
        /// The index is appended without a separator. Example: ("Sprites/Medal/Enable", 7) loads
        /// Enable0 through Enable6; any that are missing come back null.
        /// </summary>
        public static Sprite[] Sprites(string prefix, int count)
        {
            Sprite[] list = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                list[i] = Resources.Load<Sprite>(prefix + i);
            }
            return list;
        }

        /// <summary>A root canvas (screen space unless a camera is given later) of the screen's size.</summary>
        public static Canvas CanvasRoot(string name, Transform parent = null)
        {
            return UI(name, parent, 1080, 1920).AddComponent<Canvas>();
        }

        /// <summary>The scene's main camera: orthographic, 8 units half-height, so x spans -4.5..4.5 on a 9:16 screen.</summary>
        public static Camera MainCamera()
        {
            GameObject go = Build.Obj("Main Camera", null, "MainCamera");
            go.transform.position = new Vector3(0, 0, -10);
            Camera camera = go.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 8;
            return camera;
        }

        /// <summary>A popup: root canvas with the CanvasGame script, its panelMain and a dark panelBgr.</summary>
        static T Popup<T>(string name, out Transform main) where T : CanvasGame
        {
            Canvas canvas = CanvasRoot(name);
            T popup = canvas.gameObject.AddComponent<T>();
            // PanelBgr is added before PanelMain. UI siblings draw in order, so the dark
            // background renders beneath the main panel.
            popup.panelBgr = Img(canvas.transform, "PanelBgr").gameObject;
            popup.panelMain = UI("PanelMain", canvas.transform, 1000, 1400);
            // The caller gets panelMain's transform so it can parent the popup's contents there.
            main = popup.panelMain.transform;
            return popup;
        }

        // ---- world pieces ----

        /// <summary>A board tile: sprite, physics body (off until it falls), the tile script.</summary>
        static GameObject MakeTile(string name, string sprite)
        {
            SpriteRenderer sr = Sprite(null, name, sprite);
            Rigidbody2D rb = sr.gameObject.AddComponent<Rigidbody2D>();
            rb.simulated = false;
            // The hex choice keys off the exact name "TileHex". Any other name gets the square
            // Tile script and its smile face.
            if (name == "TileHex")
            {
                sr.gameObject.AddComponent<global::TileHex>();
            }
            else
            {
                sr.gameObject.AddComponent<global::Tile>().smileFacePrefab = EngineHost.Prefab(SmileFace);
            }
            return sr.gameObject;
        }

        /// <summary>An ice tile: its coloured shape is child 0; it plays a sound when it appears.</summary>
        static GameObject MakeTileIce()
        {
            // Ice reuses MakeTile, so it also carries the square Tile script, its smile-face
            // prefab and an inactive body.
            GameObject go = MakeTile("TileIce", "Sprites/TileIce");
            go.AddComponent<AudioSource>().playOnAwake = false;
            // MakeTile creates no children, so this Shape is child 0. Adding a child above this
            // line would move it.
            Sprite(go.transform, "Shape", "Skin Shape/1010/0_0");
            return go;
        }

        static GameObject MakeSmileFace()
        {
            SpriteRenderer sr = Sprite(null, "SmileFace");
            global::SmileFace face = sr.gameObject.AddComponent<global::SmileFace>();
            face.sp = sr;
            face.smile1 = Resources.Load<Sprite>("Sprites/Smile1");
            face.smile2 = Resources.Load<Sprite>("Sprites/Smile2");
            return sr.gameObject;
        }

        static GameObject MakeBlock<T>(string name, string tile) where T : MonoBehaviour
        {
            GameObject go = Build.Obj(name);
            go.AddComponent<BoxCollider>();
            // T is only known as a MonoBehaviour, so the field is set by name. Both Block and
            // BlockHex must keep a field called "tilePrefab".
            Build.Set(go.AddComponent<T>(), "tilePrefab", EngineHost.Prefab(tile));
            return go;
        }

        /// <summary>The bomb on a tile: "Bomb" sprite, "Canvas" whose child 0 is the count, "BombWarning" (off) that fades out when exploded.</summary>
        static GameObject MakeBomb()
        {
            GameObject go = Build.Obj("Bomb");
            Sprite(go.transform, "Bomb");
            // The canvas's only child is the count text, which makes it child 0.
            Canvas canvas = CanvasRoot("Canvas", go.transform);
            Text count = Txt(canvas.transform, "TextBombCount", "9");
            go.AddComponent<global::Bomb>().textBombCount = count;
            SpriteRenderer warning = Sprite(go.transform, "BombWarning");
            warning.gameObject.AddComponent<BombWarning>();
            warning.gameObject.AddComponent<Animator>().AddEvent("isExploded", 1f, "didExploded");
            // The warning starts inactive and shows only after something turns it on.
            warning.gameObject.SetActive(false);
            return go;
        }

        /// <summary>Dots shown on DoubleCross tiles: child i is shown for i+1 dots.</summary>
        static GameObject MakeDots(string name)
        {
            GameObject go = Build.Obj(name);
            // Ten dots, Dot0 to Dot9, loaded from "<name>_0" to "<name>_9", all hidden at first.
            // Child i stands for i + 1 dots, so at most 10 are shown.
            for (int i = 0; i < 10; i++)
            {
                Sprite(go.transform, "Dot" + i, "Sprites/" + name + "_" + i).gameObject.SetActive(false);
            }
            return go;
        }

        static GameObject MakeIceExplosion()
        {
            GameObject go = Build.Obj("Particle System Ice Explosion");
            go.AddComponent<ParticleSystem>();
            go.AddComponent<ParticleSnowExplosion>();
            return go;
        }

        /// <summary>A world-space message canvas, 8 x 2 units, with one text.</summary>
        static GameObject WorldMessage(string name, string text)
        {
            // WorldMessage sizes itself in world units, unlike the 1080 x 1920 root canvases.
            Canvas canvas = UI(name, null, 8, 2).AddComponent<Canvas>();
            Txt(canvas.transform, "Text", text);
            return canvas.gameObject;
        }

        /// <summary>Flies from the board to the hat; its clip calls DidRunAnimation when it ends.</summary>
        static GameObject MakePopupMagicHatAdd()
        {
            GameObject go = WorldMessage("PopupMagicHatAdd", "+1 MAGIC HAT");
            MagicHatAdd add = go.AddComponent<MagicHatAdd>();
            // WorldMessage's "Text" is child 0. TextNumHat is added after it, so it becomes child
            // 1.
            add.textMessage = go.transform.GetChild(0).GetComponent<Text>();
            add.textNumHat = Txt(go.transform, "TextNumHat", "+1");
            go.AddComponent<Animator>().AddEvent("", 1f, "DidRunAnimation");
            return go;
        }

        // ---- popups ----

        /// <summary>
        /// The game-over popup: "no more moves" first, then its clip calls ShowPanel, which shows panelMain:
        /// the continue offer (hat or video) and the game-over panel with the score.
        /// </summary>
        static GameObject MakeGameOver(string name, bool canContinue)
        {
            Transform main;
            // Both branches give a CanvasGameOver. Only the continue variants get the type whose
            // extra fields are filled further down.
            CanvasGameOver popup = canContinue ? Popup<CanvasGameOverContinue>(name, out main) : Popup<CanvasGameOver>(name, out main);
            // panelMain stays hidden while the "no more moves" message shows; ShowPanel reveals
            // it.
            popup.panelMain.SetActive(false);
            popup.panelMessage = UI("PanelMessage", popup.transform, 1000, 300);
            popup.textMessage = Txt(popup.panelMessage.transform, "TextMessage", "NO MORE MOVES!");
            popup.mainImage = Img(main, "MainImage");
            popup.spriteBombExploded = Resources.Load<Sprite>("Sprites/BombExploded");
            // The message and the panel use the same exploded-bomb sprite.
            popup.spriteBombExplodedMsg = popup.spriteBombExploded;
            Transform over = UI("PanelGameOver", main, 1000, 1200).transform;
            Txt(over, "TextTitle", "GAME OVER");
            Txt(over, "TextScoreLabel", "SCORE");
            popup.textFinalPoints = Txt(over, "TextFinalPoints", "0");
            Txt(over, "TextBestLabel", "BEST");
            popup.textBest = Txt(over, "TextBest", "0");
            Btn(over, "ButtonRestart", "RESTART", popup.RestartGame);
            Btn(over, "ButtonHome", "HOME", popup.BackToHome);
            Button selectMode = Btn(over, "ButtonSelectMode", "MODES", popup.ShowSelectModes);
            // The game-over share includes a screenshot. Its reward count is a child of the button
            // (see Share).
            popup.buttonShareFb = Share<ButtonShareFB>(over, "ButtonShareFB", true);
            popup.gameObject.AddComponent<Animator>().AddEvent("", 1f, "ShowPanel");
            // Held down, it hides the panel so that the board behind it is seen.
            Btn(main, "ButtonReview").gameObject.AddComponent<ButtonReview>();
            // Continue-only pieces: the top home button, the rate button and the continue panel
            // with its three choices.
            if (popup is CanvasGameOverContinue cont)
            {
                cont.panelGameOver = over.gameObject;
                cont.buttonSelectMode = selectMode;
                cont.buttonHomeTop = Btn(over, "ButtonHomeTop", "HOME", popup.BackToHome);
                cont.buttonRate = Btn(over, "ButtonRate", "RATE US");
                ButtonRate rate = cont.buttonRate.gameObject.AddComponent<ButtonRate>();
                rate.firebaseEventKey = "gameover_ButtonRate";
                // The rate button's click goes to its ButtonRate script, which logs under
                // "gameover_ButtonRate".
                cont.buttonRate.onClick.AddListener(rate.OnClick);
                // The top home button and the rate button start hidden.
                cont.buttonHomeTop.gameObject.SetActive(false);
                cont.buttonRate.gameObject.SetActive(false);
                Transform panel = UI("PanelContinue", main, 1000, 1200).transform;
                cont.panelContinue = panel.gameObject;
                Txt(panel, "TextContinue", "CONTINUE?");
                cont.buttonHat = Btn(panel, "ButtonHat", "USE A MAGIC HAT", cont.ButtonUseMagicHat);
                cont.buttonVideo = Btn(panel, "ButtonVideo", "WATCH A VIDEO", cont.ButtonWatchVideo);
                cont.buttonNo = Btn(panel, "ButtonNo", "NO, THANKS", cont.ButtonNo);
                // PanelDisable sits inside the continue panel and starts inactive.
                UI("PanelDisable", panel).SetActive(false);
            }
            return popup.gameObject;
        }

        /// <summary>A share button (its reward count in child 0) whose script is its onClick.</summary>
        public static Button Share<T>(Transform parent, string name, bool screenshot) where T : ButtonShareSocial
        {
            Button button = Btn(parent, name);
            // Btn was called without a caption, so "Hat" is the button's child 0. The "+1" reward
            // text is Hat's child.
            Txt(Img(button.transform, "Hat").transform, "Text", "+1");
            T share = button.gameObject.AddComponent<T>();
            share.haveReward = true;
            share.hasScreenshot = screenshot;
            // Only ButtonShareTwitter maps to Twitter. Every other share type, including
            // ButtonShareFB, is set to Facebook.
            share.socialType = typeof(T) == typeof(ButtonShareTwitter) ? ButtonShareSocial.SocialType.Twitter : ButtonShareSocial.SocialType.Facebook;
            // The event key is built from the object name. Example: "ButtonShareFB" logs as
            // "share_ButtonShareFB".
            share.firebaseEventKey = "share_" + name;
            button.onClick.AddListener(share.OnClick);
            return button;
        }

        /// <summary>The medal congratulations popup that the medal bar opens when the run passes the best score's medal.</summary>
        static GameObject MakeShowRanking()
        {
            CanvasShowRanking popup = Popup<CanvasShowRanking>("CanvasShowRanking", out Transform main);
            popup.txtCongrat = Txt(main, "TextCongrat");
            popup.txtBastOnBest = Txt(main, "TextBasedOnBest");
            popup.txtDescription = Txt(main, "TextDescription");
            popup.imgPreviousMedal = Img(main, "MedalPrevious");
            popup.imgCurrentMedal = Img(main, "MedalCurrent");
            popup.imgNextMedal = Img(main, "MedalNext");
            popup.lightEffectPrefab = EngineHost.Prefab(LightEffect);
            Btn(main, "ButtonOk", "OK", popup.ButtonOk);
            return popup.gameObject;
        }

        /// <summary>The ranking notice; when it closes it opens the your-ranking panel.</summary>
        static GameObject MakeShowNoti()
        {
            CanvasShowNoti popup = Popup<CanvasShowNoti>("CanvasShowNoti", out Transform main);
            popup.txtDescription = Txt(main, "TextDescription", "See where your best score ranks!");
            // Seven lit and seven unlit medal sprites, indexed 0 to 6 in the same order.
            popup.listMedalEnable = new List<Sprite>(Sprites("Sprites/Medal/Enable", 7));
            popup.listMedalDisable = new List<Sprite>(Sprites("Sprites/Medal/Disable", 7));
            popup.prefabPanelYourRanking = EngineHost.Prefab(YourRanking);
            Btn(main, "ButtonCheckItNow", "CHECK IT NOW", popup.ButtonCheckItNow);
            return popup.gameObject;
        }

        /// <summary>The your-ranking panel: a row of seven medals scrolled to the earned one.</summary>
        static GameObject MakeYourRanking()
        {
            CanvasYourRanking popup = Popup<CanvasYourRanking>("CanvasYourRanking", out Transform main);
            popup.txtCongrat = Txt(main, "TextCongrat");
            popup.txtBastOnBest = Txt(main, "TextBasedOnBest");
            popup.txtDescription = Txt(main, "TextDescription");
            popup.listMedalEnable = new List<Sprite>(Sprites("Sprites/Medal/Enable", 7));
            popup.listMedalDisable = new List<Sprite>(Sprites("Sprites/Medal/Disable", 7));
            popup.lightEffectPrefab = EngineHost.Prefab(LightEffect);
            ScrollViewController scroll = UI("ScrollView", main, 1000, 300).AddComponent<ScrollViewController>();
            // The inner panel is 1400 wide inside a 1000-wide view, so part of the medal row is
            // always out of view.
            scroll.panel = UI("Panel", scroll.transform, 1400, 300).GetComponent<RectTransform>();
            scroll.center = UI("Center", scroll.transform).GetComponent<RectTransform>();
            scroll.imgs = new Image[7];
            for (int i = 0; i < 7; i++)
            {
                scroll.imgs[i] = Img(scroll.panel, "Medal" + i);
                // Medal i sits at x = 200 * i, so the seven run from x = 0 to x = 1200.
                scroll.imgs[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(200 * i, 0);
            }
            popup.scrollView = scroll;
            Btn(main, "ButtonOk", "OK", popup.ButtonOk);
            return popup.gameObject;
        }

        static GameObject MakePause()
        {
            CanvasPause pause = Popup<CanvasPause>("CanvasPause", out Transform main);
            Txt(main, "TextTitle", "PAUSED");
            Btn(main, "ButtonResume", "RESUME", pause.HidePanelMain);
            pause.buttonRestart = Btn(main, "ButtonRestart", "RESTART", pause.RestartGame);
            Btn(main, "ButtonHome", "HOME", pause.BackToHome);
            pause.buttonSelectModes = Btn(main, "ButtonSelectModes", "MODES", pause.ButtonShowSelectModes);
            Btn(main, "ButtonBuyMagicHat", "BUY 3 MAGIC HATS", pause.ButtonBuyMagicHat);
            Btn(main, "ButtonShop", "SHOP", pause.ButtonShowShopNow);
            return pause.gameObject;
        }

        static GameObject MakeMagicHatTutorial()
        {
            CanvasMagicHatTutorial popup = Popup<CanvasMagicHatTutorial>("CanvasMagicHatTutorial", out Transform main);
            popup.textContent1 = Txt(main, "TextContent1", "Drop a block into the magic hat to swap it for a small one.");
            popup.textContent2 = Txt(main, "TextContent2", "You earn a magic hat for every 1000 points.");
            // The second page starts hidden, with the page counter at "1/2".
            popup.textContent2.gameObject.SetActive(false);
            popup.textPage = Txt(main, "TextPage", "1/2");
            popup.textNumHat = Txt(main, "TextNumHat", "x0");
            Btn(main, "ButtonNext", "NEXT", popup.ButtonNextPage);
            return popup.gameObject;
        }

        /// <summary>The game scenes' hat shop (their canvasMagicHatShopPrefab): buy 3 hats, no ads, the hat tutorial, back.</summary>
        static GameObject MakeBuyMagicHat()
        {
            CanvasBuyMagicHat popup = Popup<CanvasBuyMagicHat>("CanvasBuyMagicHat", out Transform main);
            Txt(main, "TextTitle", "MAGIC HATS");
            Btn(main, "ButtonBuyMagicHat", "BUY 3 MAGIC HATS", popup.ButtonBuyMagicHat);
            Btn(main, "ButtonNoAds", "NO ADS", popup.ButtonNoAds);
            Btn(main, "ButtonQuestion", "?", popup.ButtonQuestion);
            Btn(main, "ButtonBack", "BACK", popup.ButtonBack);
            return popup.gameObject;
        }

        static GameObject MakeDailyGameOver()
        {
            CanvasGameOverDailyMode popup = Popup<CanvasGameOverDailyMode>("CanvasGameOverDailyMode FW", out Transform main);
            Txt(main, "TextTitle", "DAILY CHALLENGE");
            popup.textMessage = Txt(main, "TextMessage", "NO MORE MOVES!");
            Btn(main, "ButtonOK", "OK", popup.ButtonOK);
            return popup.gameObject;
        }

        static GameObject MakeDailyIntro()
        {
            CanvasGameOverDailyModeIntro popup = Popup<CanvasGameOverDailyModeIntro>("CanvasGameOverDailyModeIntro FW", out Transform main);
            Txt(main, "TextTitle", "DAILY CHALLENGE");
            Txt(main, "TextRule", "Clear all the ice within 90 seconds to win magic hats.");
            Btn(main, "ButtonOK", "PLAY", popup.ButtonOK);
            return popup.gameObject;
        }

        static GameObject MakeDailyWon()
        {
            CanvasGameOverWonDailyMode popup = Popup<CanvasGameOverWonDailyMode>("CanvasGameOverDailyModeWon FW", out Transform main);
            Txt(main, "TextTitle", "YOU WON!");
            popup.textMessage = Txt(main, "TextMessage", "Pick a gift");
            popup.textNumHatCurrent = Txt(main, "TextNumHatCurrent", " x 0");
            popup.giftButtons = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                // i is passed by value on each call, not captured in a closure. Each gift button
                // is wired with its own index: 0, 1 or 2.
                popup.giftButtons[i] = Build.Call(Btn(main, "ButtonGift" + i), popup, "ButtonClickReward", i);
            }
            popup.hatGift = Img(main, "HatGift").gameObject;
            popup.textNumHat = Txt(popup.hatGift.transform, "TextNumHat", "+0");
            popup.hatGiftHalos = new Image[] { Img(popup.hatGift.transform, "Halo0"), Img(popup.hatGift.transform, "Halo1") };
            // The hat gift, CLAIM and CLAIM X2 all start hidden.
            popup.hatGift.SetActive(false);
            popup.buttonOK = Btn(main, "ButtonOK", "CLAIM", popup.ButtonOK);
            popup.buttonOK.gameObject.SetActive(false);
            popup.buttonClaimX2 = Btn(main, "ButtonClaimX2", "CLAIM X2", popup.ButtonClaimX2);
            popup.buttonClaimX2.gameObject.SetActive(false);
            return popup.gameObject;
        }

        /// <summary>The mode tutorial shown on a mode's first game; its text and image are picked by the mode number.</summary>
        static GameObject MakeTutorial(string name)
        {
            CanvasTutorial popup = Popup<CanvasTutorial>(name, out Transform main);
            popup.imageTutorial = Img(main, "ImageTutorial");
            popup.textMessage = Txt(main, "TextMessage", "Cross out rows and columns together to clear the whole board.");
            // Seven square pictures and seven hex pictures. The two string lists below also hold
            // seven entries each, all indexed the same way, so they must grow together.
            popup.listImageTutorialSQRPrefab = Sprites("Sprites/Tutorial/Square", 7);
            popup.listImageTutorialHexPrefab = Sprites("Sprites/Tutorial/Hex", 7);
            popup.listStringTutorial = new string[]
            {
                "Tap a block to rotate it.",
                "Fill rows or columns to clear them.",
                "Clear a bomb before its count reaches zero.",
                "A new block is dealt as soon as a slot is free, and none are made easy for you.",
                "Cross out rows and columns together to clear the whole board.",
                "Clear all the ice before the time runs out.",
                "Score as much as you can in 90 seconds.",
            };
            popup.listStringTutorialHex = new string[]
            {
                "Tap a block to rotate it.",
                "Fill a line in any of the three directions to clear it.",
                "Clear a bomb before its count reaches zero.",
                "Only two blocks are dealt at a time.",
                "Fill lines to clear them.",
                "Fill lines to clear them.",
                "Fill lines to clear them.",
            };
            Btn(main, "ButtonOK", "OK", popup.HidePanelMain);
            return popup.gameObject;
        }
    }
}
