/*
 * Tests each game mode through a Play session and by reaching into the live GameController, board
 * and tray objects. The helpers open a mode and close its tutorial, make a legal move by asking
 * the board's own game-over check for a fit, and drop pooled tiles straight into board cells. They
 * also pull board rows out of show text and call private controller methods by reflection. Tests
 * arrange a board state directly, then trigger a move, a check or a notification, and assert on
 * both the printed text and the objects' fields.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ModeTests
    {
        /// <summary>
        /// Evaluated on each use, so it follows whichever controller instance is current at that
        /// moment.
        /// </summary>
        static GameController Gc => GameController.instance;

        /// <summary>Opens a square mode from the main menu and closes the mode's first-game tutorial.</summary>
        static Play StartMode(string click, bool isHex = false)
        {
            Play play = Play.AtMainMenu();
            // isHex enters through the hex play button instead of the square picker. The click
            // argument then picks the mode.
            play.Run(isHex ? "click CanvasMainMenu.ButtonPlayHex" : "click CanvasMainMenu.ButtonPlay false", click, "click CanvasTutorial.HidePanelMain");
            return play;
        }

        /// <summary>Drags the block that the game itself finds a fit for, to that fit.</summary>
        static string AnyMove(Play play)
        {
            // The board reports the block and the cell where it fits, and the reported turns must
            // be 0 before the block is dragged as it lies. Drag slots count from 1, so the tray
            // index is shifted by one.
            GameObject b = Gc.boardMono.CheckGameOver(out Vector2 pos, out int turns);
            Assert.Equal(0, turns);
            return play.Run($"drag {Gc.blockListMono.listBlocks.IndexOf(b) + 1} {(int)pos.x} {(int)pos.y}");
        }

        static GameObject Fill(Board board, int x, int y, string tag = "Tile0")
        {
            // Takes a tile from pool 0, activates and tags it, and registers it in cell x, y, so
            // tests can build a board without playing moves. The double-cross test passes other
            // tags as colours.
            GameObject t = ObjectPooler.SharedInstance.GetPooledObject(0);
            t.SetActive(true);
            t.tag = tag;
            board.SetTileSelected(t, x, y);
            return t;
        }

        /// <summary>The board's cells as printed by show, one string a row.</summary>
        static string[] BoardRows(string shown) =>
            Regex.Matches(shown, @"^ +\d+ ([#.*0-9]+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Invokes a parameterless non-public instance method by name. An unknown name makes
        /// GetMethod return null, and Invoke then throws.
        /// </summary>
        static void CallPrivate(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, null);

        [Fact]
        public void RotateTapTurnsABlockAQuarter()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonRotateMode"))
            {
                Assert.Contains("TextModeName: ROTATE MODE", play.Run("show"));
                // Uses the first tray block that can rotate. Tapping it turns it 90 degrees, so a
                // w by h matrix becomes h by w, for example 3 by 2 becomes 2 by 3.
                int slot = Gc.blockListMono.listBlocks.Cast<GameObject>().ToList().FindIndex(b => b.GetComponent<Block>().CheckBlockCanRotate()) + 1;
                Block block = ((GameObject)Gc.blockListMono.listBlocks[slot - 1]).GetComponent<Block>();
                int w = block.matrix.GetLength(0), h = block.matrix.GetLength(1);
                play.Run("tap " + slot);
                Assert.Equal(90, block.rotateDegree);
                Assert.Equal(new[] { h, w }, new[] { block.matrix.GetLength(0), block.matrix.GetLength(1) });
            }
        }

        static bool OneWay(GameObject[,] m)
        {
            // Rotating twice gives the half-turn. The flat index k is split into row k / columns
            // and column k % columns to compare which cells are empty in each. An L differs from
            // its half-turn and returns true, while a bar or a square matches and returns false.
            GameObject[,] half = Block.GetRotateBy90Matrix(Block.GetRotateBy90Matrix(m));
            return Enumerable.Range(0, m.Length).Any(k => (m[k / m.GetLength(1), k % m.GetLength(1)] == null) != (half[k / m.GetLength(1), k % m.GetLength(1)] == null));
        }

        [Fact]
        public void RotateHintShowsWhenOnlyATurnMakesABlockFit()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonRotateMode"))
            {
                // One block left in the tray that fits a hole only one way (an L, say), on a board whose only
                // hole is that block turned a quarter.
                BlockList tray = Gc.blockListMono;
                Block block = null;
                // Deals fresh trays, with no limit on the number of tries, until one holds such a
                // shape.
                while (block == null)
                {
                    tray.Reset();
                    block = tray.listBlocks.Cast<GameObject>().Select(b => b.GetComponent<Block>()).FirstOrDefault(b => OneWay(b.matrix));
                }
                play.Run("wait 1");
                Gc.DisableBlockHint();
                // ToList copies the selection, so removing from listBlocks does not disturb the
                // loop. Afterwards the tray holds just the chosen block.
                foreach (GameObject other in tray.listBlocks.Cast<GameObject>().Where(b => b != block.gameObject).ToList())
                {
                    tray.listBlocks.Remove(other);
                    Object.Destroy(other);
                }
                GameObject[,] turned = Block.GetRotateBy90Matrix(block.matrix);
                Board board = Gc.boardMono;
                // Fills every cell of the 10 by 10 board except those the quarter-turned block
                // covers from the top-left corner, so the only gap is the turned shape.
                for (int x = 0; x < 10; x++)
                    for (int y = 0; y < 10; y++)
                        if (x >= turned.GetLength(0) || y >= turned.GetLength(1) || turned[x, y] == null)
                            Fill(board, x, y);
                // Runs the controller's game-over check directly. The block fits only after a
                // turn, so the game must stay in Playing with the block's rotate button shown.
                CallPrivate(Gc, "CheckGameOver");
                Assert.Contains("ButtonRotate", play.Run("wait 2", "show"));
                Assert.True(block.rotateButton.gameObject.activeSelf);
                Assert.Equal(GameController.GameState.Playing, GameController.gameState);
            }
        }

        [Fact]
        public void BombComesOnTheFifthMoveAndEachMoveCountsItDown()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonBombMode"))
            {
                // Four moves leave no digit in any row. The fifth places exactly one bomb showing
                // 9 and resets bombGenerateCount to 0.
                for (int i = 0; i < 4; i++) AnyMove(play);
                Assert.DoesNotContain(BoardRows(play.Run("show")), r => Regex.IsMatch(r, "[0-9]"));
                AnyMove(play);
                Assert.Single(BoardRows(play.Run("show")), r => r.Contains('9'));
                Assert.Equal(0, Gc.boardMono.bombGenerateCount);
                // The t && test uses Unity's object truth check to skip empty and destroyed cells.
                Tile bomb = Gc.boardMono.matrixFill.Cast<GameObject>().First(t => t && t.GetComponent<Tile>().isHaveBomb).GetComponent<Tile>();
                // Posting DecreaseBombCount to the board counts the bomb down by one, from 9 to 8,
                // without making a move.
                NotificationCenter.DefaultCenter.PostNotification(Gc.boardMono, "DecreaseBombCount");
                Assert.Equal(8, bomb.bombCount);
                Assert.Single(BoardRows(play.Run("show")), r => r.Contains('8'));
            }
        }

        [Fact]
        public void BombAtZeroExplodesAndEndsTheGameWithTheBombMessage()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonBombMode"))
            {
                // Cell 9,9 holds a bomb set to 1. The next move counts it to 0 and it explodes.
                Fill(Gc.boardMono, 9, 9).GetComponent<Tile>().SetHaveBomb(1);
                AnyMove(play);
                // After 3 seconds the game-over canvas must be up, flagged as a bomb explosion and
                // showing the exploded-bomb sprite.
                string shown = play.Run("wait 3", "show");
                Assert.Contains("CanvasGameOverUseHat", shown);
                CanvasGameOver over = CanvasGameOver.instance;
                Assert.True(over.isBombExplode);
                Assert.Same(over.spriteBombExploded, over.mainImage.sprite);
                Assert.Contains("picture: BombExploded", shown);
            }
        }

        [Fact]
        public void ClearingABombsLineRemovesTheBombAndScoresItsCount()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonBombMode"))
            {
                Block block = ((GameObject)Gc.blockListMono.listBlocks[0]).GetComponent<Block>();
                int w = block.matrix.GetLength(0);
                // Row 9 is full but for the block's bottom cells when it lands at column 0.
                int top = 10 - block.matrix.GetLength(1);
                Tile bomb = null;
                // Fills row 9 wherever the block's bottom row has no cell, so the drop completes
                // the row. bomb ends as the last filled cell, which is x = 9 whenever the block is
                // narrower than 10.
                for (int x = 0; x < 10; x++)
                    if (x >= w || block.matrix[x, block.matrix.GetLength(1) - 1] == null)
                        bomb = Fill(Gc.boardMono, x, 9).GetComponent<Tile>();
                bomb.SetHaveBomb(4);
                play.Run($"drag 1 0 {top}");
                Assert.DoesNotContain(BoardRows(play.Run("wait 1", "show")), r => r.Contains('4') || r.Contains('3'));
                Assert.True(bomb.isRemoved);
                // The score must reach at least 10 + 40, the second term being ten times the
                // bomb's count of 4.
                Assert.True(Gc.pointsScored >= 10 + 40);
                // A countdown after the bomb has been cleared must leave the game playing.
                NotificationCenter.DefaultCenter.PostNotification(Gc.boardMono, "DecreaseBombCount");
                Assert.Equal(GameController.GameState.Playing, GameController.gameState);
            }
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void NoBombIsPlacedWhenNoFilledTileIsFree(bool isHex, bool allBombs)
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonBombMode", isHex))
            {
                // With the only filled tile already carrying a bomb, RandomOneFilledTile has
                // nothing to choose and must return null.
                System.Func<GameObject> pick;
                if (isHex)
                {
                    BoardHex board = GameControllerHex.instance.board.GetComponent<BoardHex>();
                    if (allBombs)
                    {
                        // For hex, a fresh tile marked as a bomb is put straight into cell 4,4.
                        GameObject t = Object.Instantiate(board.tilePrefab);
                        t.GetComponent<TileHex>().isHaveBomb = true;
                        board.hexMatrixFill[4, 4] = t;
                    }
                    pick = board.RandomOneFilledTile;
                }
                else
                {
                    if (allBombs) Fill(Gc.boardMono, 3, 3).GetComponent<Tile>().SetHaveBomb(5);
                    pick = Gc.boardMono.RandomOneFilledTile;
                }
                // The call runs on a worker task with a 2 second limit, so a call that never
                // returns fails the test rather than blocking it.
                Task<GameObject> found = Task.Run(pick);
                Assert.True(found.Wait(2000), "RandomOneFilledTile never returned");
                Assert.Null(found.Result);
            }
        }

        [Fact]
        public void HardDealsItsOwnShapesAndKeepsTheTrayFull()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonHardMode"))
            {
                Assert.Contains("TextModeName: HARD MODE", play.Run("show"));
                AnyMove(play);
                // After a move the tray is back to 3 blocks, and show prints the three slot
                // headers "1:", "2:" and "3:".
                Assert.Equal(3, Gc.blockListMono.listBlocks.Count);
                Assert.Equal(3, Regex.Matches(play.Run("show"), @"^  [123]:$", RegexOptions.Multiline).Count);
                int[,] shape = BlockRandomData.GetRandomShapeData(false, out _);
                // A random Hard shape must match some entry of shapeDataHard in matrix size, which
                // is rows times columns.
                Assert.Contains(BlockRandomData.GetSharedInstance().shapeDataHard, d => d.matrix.Length == shape.Length);
            }
        }

        [Fact]
        public void DoubleCrossAddsADotPerTenTilesOfAColour()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click CanvasMainMenu.ButtonPlayDoubleCross", "click CanvasTutorial.HidePanelMain");
                // On the 7-wide board, i % 7 and i / 7 put the ten Tile1 tiles across all of row 0
                // and the first three cells of row 1. The nine Tile2 tiles fill row 3 and two
                // cells of row 4.
                Tile[] red = Enumerable.Range(0, 10).Select(i => Fill(Gc.boardMono, i % 7, i / 7, "Tile1").GetComponent<Tile>()).ToArray();
                Tile[] blue = Enumerable.Range(0, 9).Select(i => Fill(Gc.boardMono, i % 7, 3 + i / 7, "Tile2").GetComponent<Tile>()).ToArray();
                CallPrivate(Gc, "CheckDoubleCrossDots");
                // Ten tiles of one colour earn each of them one dot, while nine earn none.
                Assert.All(red, t => Assert.Equal(1, t.myNumDots));
                Assert.All(blue, t => Assert.Equal(0, t.myNumDots));
            }
        }

        /// <summary>
        /// Sends one frame with a single finger at the screen point of a world position, then
        /// clears the touches so later frames see none.
        /// </summary>
        static void Touch(Vector3 world, TouchPhase phase)
        {
            Vector3 screen = Camera.main.WorldToScreenPoint(world);
            EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(screen.x, screen.y), phase = phase });
            EngineHost.Frame();
            EngineHost.SetTouches();
        }

        [Fact]
        public void DoubleCrossHighlightsTheLinesThatWouldClearWhileDragging()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click CanvasMainMenu.ButtonPlayDoubleCross", "click CanvasTutorial.HidePanelMain");
                Board board = Gc.boardMono;
                Block block = ((GameObject)Gc.blockListMono.listBlocks[0]).GetComponent<Block>();
                // Fills row 0 except where the block's top row has cells, so placing the block at
                // the top-left would complete that row.
                for (int x = 0; x < 7; x++) if (x >= block.matrix.GetLength(0) || block.matrix[x, 0] == null) Fill(board, x, 0);
                // Holds the block over the top-left cell without letting go.
                Vector3 finger = block.transform.position;
                Touch(finger, TouchPhase.Began);
                // Each step moves the finger by the gap between cell 0,0 and the block's top-left
                // tile, half of it on the first step, so the tile ends over the cell while the
                // finger is still down.
                for (int k = 0; k < 8; k++)
                {
                    Vector3 error = board.matrix[0, 0].transform.position - (Vector3)block.getTopLeftTileRect().center;
                    finger += new Vector3(error.x, error.y, 0) * (k == 0 ? 0.5f : 1f);
                    Touch(finger, TouchPhase.Moved);
                }
                // While held there a LineHoz highlight is active. After release and a second, none
                // is.
                Assert.Contains(EngineHost.AllObjects, g => g.name.StartsWith("LineHoz") && g.activeInHierarchy);
                Touch(finger, TouchPhase.Ended);
                play.Run("wait 1");
                Assert.DoesNotContain(EngineHost.AllObjects, g => g.name.StartsWith("LineHoz") && g.activeInHierarchy);
            }
        }

        [Fact]
        public void TimeModeCountsDownOverIceAndEndsWhenTimeIsUp()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonTimeMode"))
            {
                // The board starts with 17 ice cells, printed as '*'. The timer reads 01:ss, and
                // ten seconds later the seconds field is 10 lower, for example 01:57 becomes
                // 01:47.
                string shown = play.Run("wait 3", "show");
                Assert.Contains("TIME MODE", shown);
                Assert.Equal(17, string.Concat(BoardRows(shown)).Count(c => c == '*'));
                int before = int.Parse(Regex.Match(shown, @"TextTime: 01:(\d\d)").Groups[1].Value);
                Assert.Matches($"TextTime: 01:{before - 10}", play.Run("wait 10", "show"));
                // 3 + 10 + 85 = 98 seconds in all runs the clock to 00:00 and ends the game.
                shown = play.Run("wait 85", "show");
                Assert.Contains("TextTime: 00:00", shown);
                Assert.Contains("CanvasGameOverUseHat", shown);
            }
        }

        [Fact]
        public void ClearingAllIceWinsWithTheTimeBonus()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonTimeMode"))
            {
                play.Run("wait 3");
                Board board = Gc.boardMono;
                for (int x = 0; x < 10; x++)
                    for (int y = 0; y < 10; y++)
                        if (board.matrixFill[x, y] && board.matrixFill[x, y].tag == "TileIce")
                        {
                            // Each ice tile is deactivated and its cell set to null, so the board
                            // treats the cell as empty.
                            board.matrixFill[x, y].SetActive(false);
                            board.matrixFill[x, y] = null;
                        }
                // With no ice left, one move wins at once. More than 80 seconds remain, and the
                // score holds at least ten points per rounded remaining second, for example 85.4
                // seconds gives 850.
                AnyMove(play);
                Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
                Assert.True(Gc.timeCountdown > 80);
                Assert.True(Gc.pointsScored >= Mathf.RoundToInt(Gc.timeCountdown) * 10);
                string shown = play.Run("wait 2", "show");
                Assert.Contains("CanvasGameOverUseHat", shown);
            }
        }

        [Fact]
        public void AResumedTimeGameKeepsItsIce()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonTimeMode"))
            {
                play.Run("wait 3");
                // After one move the app quits and restarts. Picking Time mode again resumes the
                // saved game, which must still show 17 ice cells and be playing.
                AnyMove(play);
                play.Run("quit");
                play.Start();
                string shown = play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonTimeMode", "wait 3", "show");
                Assert.Equal(17, string.Concat(BoardRows(shown)).Count(c => c == '*'));
                Assert.DoesNotContain("CanvasGameOver", shown);
                Assert.Equal(GameController.GameState.Playing, GameController.gameState);
            }
        }

        /// <summary>Clears the ice row by row: each row with ice is filled but for one free cell, where a one-cell block from the magic hat lands.</summary>
        static void ClearTheIce(Play play)
        {
            Board board = Gc.boardMono;
            // Grants ten magic hats, enough for one per row.
            GameData.GetSharedGamedata().numMagicHat = 10;
            for (int y = 0; y < 10; y++)
            {
                if (!Enumerable.Range(0, 10).Any(x => board.matrixFill[x, y]?.tag == "TileIce"))
                {
                    continue;
                }
                // free is the first empty cell, so every cell left of it is already filled.
                // Filling the empty cells to its right leaves free as the row's only gap.
                int free = Enumerable.Range(0, 10).First(x => !board.matrixFill[x, y]);
                for (int x = free + 1; x < 10; x++)
                    if (!board.matrixFill[x, y]) Fill(board, x, y);
                GameObject block = Gc.blockListMono.listBlocks.Cast<GameObject>().First();
                // The slot comes from the block's tray position on screen in thirds. An x at 0.7
                // of the screen width gives 1 + (int)2.1 = 3.
                int slot = 1 + (int)(Camera.main.WorldToScreenPoint(block.GetComponent<Block>().posInBlockList).x * 3 / Screen.width);
                play.Run("drag " + slot + " hat", "drag " + slot + " " + free + " " + y);
            }
        }

        [Fact]
        public void ATimeGameAfterARestartIsWonByClearingItsIce()
        {
            using (Play play = StartMode("click CanvasSelectMode.ButtonTimeMode"))
            {
                play.Run("wait 3");
                ClearTheIce(play);
                Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
                play.Run("wait 4", "click CanvasGameOverContinue.RestartGame", "wait 3");
                // After the restart every ice tile must have a sprite and an active first child
                // before the ice is cleared a second time.
                Assert.All(GameObject.FindGameObjectsWithTag("TileIce"), t => Assert.True(t.GetComponent<SpriteRenderer>().sprite && t.transform.GetChild(0).gameObject.activeSelf));
                ClearTheIce(play);
                Assert.Equal(GameController.GameState.GameOver, GameController.gameState);
            }
        }
    }
}
