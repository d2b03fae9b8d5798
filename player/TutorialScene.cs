// The first-run tutorial scene built in code: two steps, each a 5x5 board and the blocks that fill its middle line.
using UnityEngine;
using UnityEngine.UI;
using static Player.GamePrefabs;

namespace Player
{
    /// <summary>
    /// Step 0: fill the middle row (row 2) with a 1x5 block. Step 1: fill the middle column (column 2) with a
    /// 3x1 and a 2x1 block. Each board is centred at (0, 1.5) with cells 0.648 apart (TutorialBoard.GetPosition);
    /// the blocks wait below it at y -3.
    /// </summary>
    public static class TutorialScene
    {
        public static readonly Vector3 BoardPos = new Vector3(0, 1.5f, 0);

        public static void Register()
        {
            EngineHost.RegisterScene(VersionConfig.SCENE_TUTORIAL, BuildScene);
        }

        static void BuildScene()
        {
            MainCamera();
            TutorialController controller = Build.Obj("Controller").AddComponent<TutorialController>();
            controller.listStep = new GameObject[]
            {
                Step(0, true, "Drag the block to fill the row.", new[] { new[] { 1, 5 } }, new[] { 0f }),
                Step(1, false, "Now fill the column.", new[] { new[] { 3, 1 }, new[] { 2, 1 } }, new[] { -1.5f, 1.5f }),
            };
        }

        /// <summary>A step at the origin: its board, its blocks (rows x cols each, at the given x), the hand and the message.</summary>
        static GameObject Step(int index, bool checkRow, string message, int[][] blocks, float[] xs)
        {
            float size = TutorialBoard.tileSize;
            TutorialStepController step = Build.Obj("Step" + index).AddComponent<TutorialStepController>();
            step.board = Build.Child<TutorialBoard>(step.transform, "Board");
            step.board.checkRow = checkRow;
            step.board.transform.position = BoardPos;
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    SpriteRenderer bgr = Sprite(step.board.transform, "Tile Bgr " + i + " - " + j, "Skin Shape/1010/0_theme_0");
                    bgr.gameObject.tag = "TileBgr";
                    bgr.transform.localPosition = new Vector3((j - 2) * size, (2 - i) * size);
                    if (i == 0 && j == 0)
                    {
                        step.board.topLeftBgrTile = bgr.gameObject;
                    }
                }
            }
            for (int b = 0; b < blocks.Length; b++)
            {
                TutorialBlock block = Block(step.transform, "Block" + b, blocks[b][0], blocks[b][1]);
                block.transform.position = new Vector3(xs[b], -3f);
                if (b == 0)
                {
                    step.block1 = block;
                }
            }
            // The hand slides from the first block to its parent, the cells the first block should fill.
            GameObject target = Build.Obj("HandTarget", step.transform);
            target.transform.position = BoardPos + (checkRow ? Vector3.zero : new Vector3(0, size));
            step.handPoint = Sprite(target.transform, "HandPoint", "Sprites/Hand").gameObject;
            Canvas canvas = UI("CanvasMessage", step.transform, 8, 2).AddComponent<Canvas>();
            canvas.transform.position = new Vector3(0, 5.5f);
            step.textMessage = Txt(canvas.transform, "TextMessage", message);
            step.textMessage.gameObject.AddComponent<TutorialText>();
            return step.gameObject;
        }

        /// <summary>A block of rows x cols tiles laid out as on the board, its collider around them.</summary>
        static TutorialBlock Block(Transform parent, string name, int rows, int cols)
        {
            float size = TutorialBoard.tileSize;
            TutorialBlock block = Build.Child<TutorialBlock>(parent, name);
            block.nRow = rows;
            block.nCol = cols;
            GameObject[][] cells = new GameObject[3][];
            for (int i = 0; i < 3; i++)
            {
                cells[i] = new GameObject[i < rows ? cols : 0];
                for (int j = 0; j < cells[i].Length; j++)
                {
                    SpriteRenderer tile = Sprite(block.transform, "Tile " + i + " - " + j, "Skin Shape/1010/0_0");
                    tile.gameObject.tag = "Tile0";
                    tile.gameObject.AddComponent<Rigidbody2D>().simulated = false;
                    tile.transform.localPosition = new Vector3((j - (cols - 1) * 0.5f) * size, ((rows - 1) * 0.5f - i) * size);
                    cells[i][j] = tile.gameObject;
                }
            }
            block.row0 = cells[0];
            block.row1 = cells[1];
            block.row2 = cells[2];
            block.gameObject.AddComponent<BoxCollider>().size = new Vector3(Mathf.Max(cols, 2) * size, Mathf.Max(rows, 2) * size, 0);
            return block;
        }
    }
}
