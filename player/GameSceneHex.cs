// The hex game scene built in code: camera, hex board, tray, magic hat, score canvas and the controller.
using UnityEngine;
using static Player.GamePrefabs;

namespace Player
{
    /// <summary>
    /// World layout: the hex board's centre at (0, 1.2), 7.5 units high (radius 4, 61 cells); the tray at
    /// (0, -5.2), 2.8 units high, slots at x -3, 0, 3 (a third of the camera width each); the hat as in GameScene.
    /// </summary>
    public static class GameSceneHex
    {
        public static readonly Vector3 BoardPos = new Vector3(0, 1.2f, 0);

        public static void Register()
        {
            EngineHost.RegisterScene(VersionConfig.SCENE_GAME_HEX_NAME, BuildScene);
        }

        static void BuildScene()
        {
            MainCamera();
            // The board and tray wake and start before the controller, which deals into the tray's list.
            GameObject boardGo = UI("BoardHex", null, 7.5f, 7.5f);
            boardGo.transform.position = BoardPos;
            BoardHex board = boardGo.AddComponent<BoardHex>();
            board.tilePrefab = EngineHost.Prefab(GamePrefabs.TileHex);
            board.spriteHint = Resources.Load<Sprite>("Sprites/TileHexHint");

            GameObject tray = UI("BlockListHex", null, 9f, 2.8f);
            tray.transform.position = GameScene.TrayPos;
            BlockListHex blockList = tray.AddComponent<BlockListHex>();
            blockList.blockPrefab = EngineHost.Prefab(GamePrefabs.BlockHex);
            blockList.tilePrefab = board.tilePrefab;

            GameControllerHex gc = Build.Obj("GameControllerHex").AddComponent<GameControllerHex>();
            gc.board = boardGo;
            gc.blockList = tray;
            gc.bombPrefab = EngineHost.Prefab(GamePrefabs.Bomb);
            gc.canvasMagicHatShopPrefab = EngineHost.Prefab("Scene/CanvasBuyMagicHat");
            GameScene.BuildHat(gc.transform, out gc.magicHat, out gc.hatBounds, out gc.magicWandParent,
                out gc.particleMagicHatApply, out gc.particleMagicHatAdd, out gc.animationMagicHatHalo, out gc.tutorialHand);
            gc.particleSystemCombo = Build.Obj("ParticleCombo", gc.transform).AddComponent<ParticleSystem>();
            gc.particleClearBoard = Build.Obj("ParticleClearBoard", gc.transform).AddComponent<ParticleSystem>();
            gc.particleClearBoard.transform.position = BoardPos;

            Canvas mainCanvas = CanvasRoot("CanvasMainGameHex");
            Transform top = UI("TopPanel", mainCanvas.transform, 1080, 300).transform;
            gc.textPointsScored = Txt(UI("Score", top).transform, "TextPointsScored", "0");
            Transform best = UI("Best", top).transform;
            Txt(best, "TextBestLabel", "BEST");
            gc.textBestScore = Txt(best, "TextBestScore", "0");
            gc.textModeName = Txt(top, "TextModeName", "CLASSIC MODE");
            Transform points = UI("PointsAdd", mainCanvas.transform, 1080, 1920).transform;
            gc.textPointsAdd = Txt(points, "TextPointsAdd", "+0");
            gc.textPointsAdd.gameObject.SetActive(false);
            GameScene.ComboArt(points, out gc.comboMessage, out gc.combo2Images, out gc.combo3Images, out gc.combo4Images, out gc.combo5Images);
            gc.text1000 = Txt(mainCanvas.transform, "Text1000", "1000 POINTS! +1 MAGIC HAT").gameObject;
            gc.text1000.SetActive(false);
            gc.textTapRotate = Txt(mainCanvas.transform, "TextTapRotate", "TAP A BLOCK TO ROTATE IT");
            gc.textTapRotate.gameObject.SetActive(false);

            // Not serialised in the scene file, but the pause and game-over popups hide it: set as its canvas.
            gc.canvasItems = CanvasRoot("CanvasItems");
            GameScene.Items(gc.canvasItems.transform, gc.PauseGame, gc.ButtonMagicHat, out gc.textNumMagicHat, out gc.buttonRotates);
            blockList.buttonRotates = gc.buttonRotates;
        }
    }
}
