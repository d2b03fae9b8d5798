// The square game scene built in code: camera, tile pool, board, tray, magic hat, score canvases and the controller.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ProgressBar;
using static Player.GamePrefabs;

namespace Player
{
    /// <summary>
    /// World layout (camera half-height 8, x -4.5..4.5): the board's centre at (0, 1), 8.6 units wide;
    /// the tray at (0, -5.2), 9 x 2.8 units, slots at x -3, 0, 3; the magic hat at (3.2, 6.3).
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// The board's position is used twice: for the board itself and for the clear-board
        /// particles, so moving the board keeps that effect centred on it.
        /// </summary>
        public static readonly Vector3 BoardPos = new Vector3(0, 1, 0);
        /// <summary>
        /// GameSceneHex places its tray at this position too, so changing it moves the tray in both
        /// scenes.
        /// </summary>
        public static readonly Vector3 TrayPos = new Vector3(0, -5.2f, 0);
        /// <summary>
        /// BuildHat places the hat here, and GameSceneHex calls BuildHat as well, so both scenes
        /// put the hat at this spot.
        /// </summary>
        public static readonly Vector3 HatPos = new Vector3(3.2f, 6.3f, 0);

        /// <summary>
        /// BuildScene is only handed to EngineHost here under the square game's scene name; nothing
        /// in this class calls it directly.
        /// </summary>
        public static void Register()
        {
            EngineHost.RegisterScene(VersionConfig.SCENE_GAME_1010_NAME, BuildScene);
        }

        /// <summary>
        /// Builds the scene in this order: camera, pool, board, tray, controller with its hat and
        /// particles, then the canvases. The controller is created after the board and tray so it
        /// can hold references to both as soon as it exists.
        /// </summary>
        static void BuildScene()
        {
            MainCamera();
            // The pool wakes first: the board takes its tiles from it.
            ObjectPooler pooler = Build.Obj("ObjectPooler").AddComponent<ObjectPooler>();
            // Three pool entries, each a prefab with a count (120, 20, 5). The plain tile prefab
            // here is the same one handed to the board and the tray below.
            pooler.itemsToPool = new List<ObjectPoolItem>
            {
                new ObjectPoolItem(EngineHost.Prefab(GamePrefabs.Tile), 120),
                new ObjectPoolItem(EngineHost.Prefab(TileIce), 20),
                new ObjectPoolItem(EngineHost.Prefab(TextPointsAdd), 5),
            };

            Board board = Build.Obj("Board").AddComponent<Board>();
            board.transform.position = BoardPos;
            // The background is an 8.6 x 8.6 UI object under the board, matching the board width
            // in the class summary. Only its RectTransform is kept on the board.
            RectTransform bgr = UI("BoardBgr", board.transform, 8.6f, 8.6f).GetComponent<RectTransform>();
            board.rectBoardBgr = bgr;
            board.tilePrefab = EngineHost.Prefab(GamePrefabs.Tile);
            board.tileIcePrefab = EngineHost.Prefab(TileIce);
            // An empty object parented to the board.
            board.testTile = Build.Obj("TestTile", board.transform);
            board.spriteHint = Resources.Load<Sprite>("Sprites/TileHint");
            board.lineHozPrefab = EngineHost.Prefab(LineHoz);
            board.lineVerPrefab = EngineHost.Prefab(LineVer);

            // The tray gets no parent, so its position is set in world space.
            GameObject tray = UI("BlockList", null, 9f, 2.8f);
            tray.transform.position = TrayPos;
            BlockList blockList = tray.AddComponent<BlockList>();
            blockList.blockPrefab = EngineHost.Prefab(GamePrefabs.Block);
            blockList.tilePrefab = EngineHost.Prefab(GamePrefabs.Tile);
            // Three containers, one per tray slot. The count matches the three rotate buttons that
            // Items makes and that are later shared with this list.
            blockList.blockContainers = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Containers are named BlockContainer0 to BlockContainer2 and are children of the
                // tray.
                blockList.blockContainers[i] = Build.Obj("BlockContainer" + i, tray.transform);
            }

            // The controller gets the board and the tray both as GameObjects and as their
            // components, so it can reach either without a lookup.
            GameController gc = Build.Obj("GameController").AddComponent<GameController>();
            gc.board = board.gameObject;
            gc.boardMono = board;
            gc.blockList = tray;
            gc.blockListMono = blockList;
            gc.bombPrefab = EngineHost.Prefab(GamePrefabs.Bomb);
            gc.canvasTutorialDoubleCrossPrefab = EngineHost.Prefab(CanvasTutorialDoubleCross);
            gc.canvasMagicHatShopPrefab = EngineHost.Prefab("Scene/CanvasBuyMagicHat");
            // BuildHat fills seven controller fields through its out parameters. The hat and the
            // hint hand become children of the controller's transform.
            BuildHat(gc.transform, out gc.magicHat, out gc.hatBounds, out gc.magicWandParent,
                out gc.particleMagicHatApply, out gc.particleMagicHatAdd, out gc.animationMagicHatHalo, out gc.tutorialHand);
            gc.particleSystemCombo = Build.Obj("ParticleCombo", gc.transform).AddComponent<ParticleSystem>();
            gc.particleClearBoard = Build.Obj("ParticleClearBoard", gc.transform).AddComponent<ParticleSystem>();
            // Only the clear-board particles are moved to the board centre; the combo particles
            // stay at the controller's origin.
            gc.particleClearBoard.transform.position = BoardPos;

            // The top panel: scores, mode name, medal bar; hidden pieces shown by the modes.
            Canvas mainCanvas = CanvasRoot("CanvasMainGame");
            // The CanvasMainGame component lives on the root canvas; MedalBar fills its fields
            // below.
            CanvasMainGame cmg = mainCanvas.gameObject.AddComponent<CanvasMainGame>();
            // The top panel parents the scoreboard, the mode name, the medal bar and the time
            // canvas.
            gc.topPanel = UI("TopPanel", mainCanvas.transform, 1080, 300);
            gc.scoreboard = UI("Scoreboard", gc.topPanel.transform, 1080, 200);
            Transform score = UI("Score", gc.scoreboard.transform).transform;
            gc.textPointsScored = Txt(score, "TextPointsScored", "0");
            Transform best = UI("Best", gc.scoreboard.transform).transform;
            Txt(best, "TextBestLabel", "BEST");
            gc.textBestScore = Txt(best, "TextBestScore", "0");
            gc.textModeName = Txt(gc.topPanel.transform, "TextModeName", "CLASSIC MODE");
            MedalBar(cmg, gc.topPanel.transform);
            // The time canvas and its text start hidden; "01:30" is only the initial text.
            gc.canvasTime = UI("CanvasTime", gc.topPanel.transform);
            gc.textTime = Txt(gc.canvasTime.transform, "TextTime", "01:30");
            gc.canvasTime.SetActive(false);
            // A full-size layer holding the floating "+0" points text and the combo art.
            Transform points = UI("PointsAdd", mainCanvas.transform, 1080, 1920).transform;
            gc.textPointsAdd = Txt(points, "TextPointsAdd", "+0");
            gc.textPointsAdd.gameObject.SetActive(false);
            ComboArt(points, out gc.comboMessage, out gc.combo2Images, out gc.combo3Images, out gc.combo4Images, out gc.combo5Images);
            // Kept as a GameObject rather than a Text, since it is only switched on and off.
            gc.text1000 = Txt(mainCanvas.transform, "Text1000", "1000 POINTS! +1 MAGIC HAT").gameObject;
            gc.text1000.SetActive(false);
            gc.textTapRotate = Txt(mainCanvas.transform, "TextTapRotate", "TAP A BLOCK TO ROTATE IT");
            gc.textTapRotate.gameObject.SetActive(false);
            // The "?" button calls the controller's ButtonTurorialDoubleCross, is stored as a
            // GameObject, and starts hidden.
            gc.canvasButtonDoubleCrossTutorial = Btn(mainCanvas.transform, "ButtonDoubleCrossTutorial", "?", gc.ButtonTurorialDoubleCross).gameObject;
            gc.canvasButtonDoubleCrossTutorial.SetActive(false);

            // The buttons hidden while a popup is open: pause, hat, hat count, rotate buttons.
            gc.canvasItems = CanvasRoot("CanvasItems");
            // The controller's PauseGame and ButtonMagicHat become the click handlers. The hat
            // count text and the three rotate buttons come back into controller fields.
            Items(gc.canvasItems.transform, gc.PauseGame, gc.ButtonMagicHat, out gc.textNumMagicHat, out gc.buttonRotates);
            // The tray gets the same array object as the controller, so both refer to the same
            // three buttons.
            blockList.buttonRotates = gc.buttonRotates;
            // The toolbar toggle that takes the ads off for a while after videos.
            Button adsOff = Btn(gc.canvasItems.transform, "ButtonTurnOffAds");
            // The toggle's images and time text are set before Build.Art runs on it. Its click
            // listener is added only after the component exists.
            ToggleTurnOffAds toggle = adsOff.gameObject.AddComponent<ToggleTurnOffAds>();
            toggle.imageOnOff = Img(adsOff.transform, "ImageOnOff");
            toggle.imageNoti = Img(adsOff.transform, "ImageNoti");
            toggle.textTime = Txt(adsOff.transform, "TextTurnOffAdsTime");
            Build.Art(toggle);
            adsOff.onClick.AddListener(toggle.OnClick);
            // The bomb canvas is a bare root canvas; nothing is added under it here.
            gc.bombCanvas = CanvasRoot("CanvasBomb");
        }

        /// <summary>The medal progress bar of CanvasMainGame: seven medal sprites, lit and unlit.</summary>
        static void MedalBar(CanvasMainGame cmg, Transform parent)
        {
            // An 800 x 40 bar under the given parent; the three medal images are children of the
            // bar.
            Transform bar = UI("ProgressBar", parent, 800, 40).transform;
            cmg.progressBar = bar.gameObject.AddComponent<ProgressBarBehaviour>();
            cmg.medalCurrent = Img(bar, "MedalCurrent");
            cmg.medalNext = Img(bar, "MedalNext");
            cmg.medalHighest = Img(bar, "MedalHighest");
            // Each list is built from the array that Sprites returns for seven entries, one for
            // lit medals and one for unlit.
            cmg.listMedalEnable = new List<Sprite>(Sprites("Sprites/Medal/Enable", 7));
            cmg.listMedalDisable = new List<Sprite>(Sprites("Sprites/Medal/Disable", 7));
            cmg.lighEffectPrefab = EngineHost.Prefab(LightEffect);
            cmg.canvasCongratulationsPrefab = EngineHost.Prefab(ShowRanking);
        }

        /// <summary>The combo message image (hidden) and two pictures for each combo size.</summary>
        public static void ComboArt(Transform parent, out Image message, out Sprite[] c2, out Sprite[] c3, out Sprite[] c4, out Sprite[] c5)
        {
            // The message image starts hidden.
            message = Img(parent, "ComboMessage");
            message.gameObject.SetActive(false);
            // Combo sizes 2 to 5 each get a two-sprite array. GameSceneHex calls this method too,
            // so both scenes use the same art paths.
            c2 = Sprites("Sprites/Combo/2_", 2);
            c3 = Sprites("Sprites/Combo/3_", 2);
            c4 = Sprites("Sprites/Combo/4_", 2);
            c5 = Sprites("Sprites/Combo/5_", 2);
        }

        /// <summary>Pause and hat buttons, the hat count (tagged TextNumHat for the shop), three hidden rotate buttons.</summary>
        public static void Items(Transform parent, UnityAction pause, UnityAction magicHat, out Text numHat, out Button[] rotates)
        {
            // The pause button is labelled "II"; its Button is not kept.
            Btn(parent, "ButtonPause", "II", pause);
            Button hat = Btn(parent, "ButtonMagicHat", null, magicHat);
            numHat = Txt(hat.transform, "TextNumMagicHat", "0");
            // Unity throws if this tag is missing from the project's tag list, so the tag must
            // exist there.
            numHat.gameObject.tag = "TextNumHat";
            numHat.gameObject.AddComponent<TextMagicHat>();
            // Three rotate buttons, ButtonRotate0 to ButtonRotate2, all created hidden.
            rotates = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                rotates[i] = Btn(parent, "ButtonRotate" + i);
                rotates[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The magic hat in the world: its drop area (BoxCollider2D, 2.4 x 2.4), the wand that wobbles, the
        /// particles and halo, and the hint hand (off) whose child 0 is the hand sprite.
        /// </summary>
        public static void BuildHat(Transform parent, out GameObject hat, out GameObject bounds,
            out GameObject wand, out GameObject apply, out GameObject add, out Animator halo, out GameObject hand)
        {
            hat = Build.Obj("MagicHat", parent);
            hat.transform.position = HatPos;
            MagicHat magicHat = hat.AddComponent<MagicHat>();
            // A 2 x 2 UI object with its own Canvas, holding the hat image.
            Canvas canvas = UI("HatCanvas", hat.transform, 2, 2).AddComponent<Canvas>();
            magicHat.magicHatImage = Img(canvas.transform, "MagicHatImage");
            wand = Build.Obj("MagicWandParent", hat.transform);
            // The wand's sprite sits under its own parent object, and that parent is what the
            // caller receives.
            magicHat.magicWandSR = Sprite(wand.transform, "MagicWand");
            magicHat.numHatBoxSR = Sprite(hat.transform, "NumHatBox");
            bounds = Build.Obj("HatBounds", hat.transform);
            // The drop area is a separate child, so its 2.4 x 2.4 collider can be sized apart from
            // the hat's art.
            bounds.AddComponent<BoxCollider2D>().size = new Vector2(2.4f, 2.4f);
            apply = Build.Obj("ParticleMagicHatApply", hat.transform);
            apply.AddComponent<ParticleSystem>();
            add = Build.Obj("ParticleMagicHatAdd", hat.transform);
            add.AddComponent<ParticleSystem>();
            // The Animator goes on the halo sprite's object, and the caller receives the Animator.
            halo = Sprite(hat.transform, "MagicHatHalo").gameObject.AddComponent<Animator>();
            // The hand is parented to the given parent, not to the hat, so it does not follow the
            // hat's position. It starts inactive.
            hand = Build.Obj("TutorialHand", parent);
            Sprite(hand.transform, "Hand");
            hand.SetActive(false);
        }
    }
}
