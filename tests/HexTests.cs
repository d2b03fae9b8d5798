/*
 * Tests the hex board of radius N = 4 in cube coordinates, where s = -q - r for every cell. The
 * helpers build saved games: Cells fills a (2N+1) by (2N+1) matrix indexed by q+N and r+N, and
 * AllBut lists every board cell that its predicate does not skip. Block turns offset strings into
 * a BlockDataHex, and Saved wraps a matrix, score and blocks in a GameProgressHex. Resume plants
 * that progress in the mode's slot and then opens the mode, so each test starts on a hand-built
 * board. The assertions read printed rows through Row and the live fill matrix through Filled.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HexTests
    {
        const int N = 4;

        static BoardHex Board => GameControllerHex.instance.board.GetComponent<BoardHex>();

        /// <summary>
        /// Builds the Hex with s = -q - r and asks Utilities.GetHexMatrixValue for the cell; a
        /// non-null value counts as filled.
        /// </summary>
        static bool Filled(int q, int r) => Utilities.GetHexMatrixValue(Board.hexMatrixFill, N, new Hex(q, r, -q - r)) != null;

        /// <summary>The printed row r of the board, its cells without spaces.</summary>
        static string Row(string shown, int r) =>
            Regex.Match(shown, @"^\s+r\s*" + r + @" q\s*-?\d+\.\.\s*-?\d+\s+(.*)$", RegexOptions.Multiline).Groups[1].Value.Replace(" ", "");

        /// <summary>A saved hex board; cells "q,r" or "q,r,bombCount".</summary>
        static TileData[,] Cells(params string[] cells)
        {
            // 9 by 9 for N = 4; cells off the hexagon stay null. For example "2,-1" lands in
            // m[6,3], and "-4,4,2" puts a bomb count of 2 at m[0,8].
            TileData[,] m = new TileData[2 * N + 1, 2 * N + 1];
            foreach (int[] c in cells.Select(s => s.Split(',').Select(int.Parse).ToArray()))
            {
                m[c[0] + N, c[1] + N] = new TileData(0) { bombCount = c.Length > 2 ? c[2] : 0 };
            }
            return m;
        }

        /// <summary>Every cell of the board but the given ones.</summary>
        static string[] AllBut(System.Func<int, int, bool> skip)
        {
            // Runs q and r over -4..4 and keeps a pair only when |q + r| ≤ N, the third bound |s|
            // ≤ N; with nothing skipped that gives 3·N·(N+1)+1 = 61 cells.
            return Enumerable.Range(-N, 2 * N + 1).SelectMany(q => Enumerable.Range(-N, 2 * N + 1).Select(r => new[] { q, r }))
                .Where(c => System.Math.Abs(c[0] + c[1]) <= N && !skip(c[0], c[1])).Select(c => c[0] + "," + c[1]).ToArray();
        }

        static BlockDataHex Block(string offsets)
        {
            // "0,0 1,0" gives Hex(0,0,0) and Hex(1,0,-1); N is the largest absolute coordinate of
            // any point, at least 1, so "0,0" still gets N = 1.
            Hex[] points = offsets.Split(' ').Select(s => s.Split(',').Select(int.Parse).ToArray()).Select(c => new Hex(c[0], c[1], -c[0] - c[1])).ToArray();
            return new BlockDataHex { points = points, N = System.Math.Max(1, points.Max(h => new[] { h.q, h.r, h.s }.Max(System.Math.Abs))) };
        }

        static GameProgressHex Saved(TileData[,] matrix, int score, params string[] blocks) =>
            new GameProgressHex { matrix = matrix, pointsScored = score, blockList = blocks.Select(Block).ToArray() };

        /// <summary>From the main menu, saves an unfinished game for the mode's button and opens that mode.</summary>
        static Play Resume(string button, GameProgressHex p, System.Action before = null)
        {
            Play play = Play.AtMainMenu();
            // Runs after the menu is reached but before the hex progress is planted, as the
            // square-save test uses it.
            before?.Invoke();
            ProgressData d = ProgressData.GetSharedProgressData();
            // Only the classic and bomb buttons have their own slot here; any other button writes
            // progressRotateHex.
            if (button == "ButtonClassic") d.progressClassicHex = p;
            else if (button == "ButtonBombMode") d.progressBombHex = p;
            else d.progressRotateHex = p;
            play.Run("click CanvasMainMenu.ButtonPlayHex", "click CanvasSelectMode." + button, "click CanvasTutorial.HidePanelMain");
            return play;
        }

        [Theory]
        [InlineData("ButtonClassic", "CLASSIC MODE", 3)]
        [InlineData("ButtonRotateMode", "ROTATE MODE", 3)]
        [InlineData("ButtonHardMode", "HARD MODE", 2)]
        [InlineData("ButtonBombMode", "BOMB MODE", 3)]
        public void EachHexModeOpensTheBoardAndDeals(string button, string name, int dealt)
        {
            using (Play play = Play.AtMainMenu())
            {
                string shown = play.Run("click CanvasMainMenu.ButtonPlayHex", "click CanvasSelectMode." + button, "show");
                Assert.Contains("scene: GameSceneHex", shown);
                Assert.Contains("TextModeName: " + name, shown);
                Assert.Contains("board hex radius 4", shown);
                Assert.Equal(".........", Row(shown, 0));
                // The hard mode deals two blocks and the others three, counted by the tray's empty
                // slots.
                Assert.Equal(3 - dealt, Regex.Matches(shown, @"\d: \(empty\)").Count);
            }
        }

        [Fact]
        public void DragPlacesTheBlockCentredOnTheHexWhereItFits()
        {
            // Only (0,0) is filled; slot 1 holds a three-cell block and slot 2 a one-cell block.
            using (Play play = Resume("ButtonClassic", Saved(Cells("0,0"), 0, "0,0 1,0 0,1", "0,0")))
            {
                // Centred at (4,0) the block needs (5,0), outside the board; centred at (-1,0) it
                // needs the filled (0,0). Both drops fail, so row 0 still shows just the saved
                // cell and the score stays 0.
                string shown = play.Run("drag 1 4 0", "drag 1 -1 0", "show");
                Assert.Equal("....#....", Row(shown, 0));
                Assert.Contains("TextPointsScored: 0", shown);
                // Centred at (2,-1) it fills (2,-1), (3,-1) and (2,0) for 3 points; row -1 prints
                // q -3..4 and row 0 prints q -4..4.
                shown = play.Run("drag 1 2 -1", "show");
                Assert.True(Filled(2, -1) && Filled(3, -1) && Filled(2, 0));
                Assert.Equal(".....##.", Row(shown, -1));
                Assert.Equal("....#.#..", Row(shown, 0));
                Assert.Contains("TextPointsScored: 3", shown);
            }
        }

        /// <summary>
        /// Compared case by case, a bomb on the line raises one clear from 11 to 61, and emptying
        /// the board completely instead of leaving (1,-2) adds exactly 1000.
        /// </summary>
        [Theory]
        [InlineData("ButtonClassic", "q", 0, "1,-2", 11)]
        [InlineData("ButtonClassic", "r", 0, "1,-2", 11)]
        [InlineData("ButtonClassic", "s", 0, "1,-2", 11)]
        [InlineData("ButtonClassic", "qrs", 0, "1,-2", 61)]
        [InlineData("ButtonBombMode", "r", 5, "1,-2", 61)]
        [InlineData("ButtonClassic", "s", 0, "0,0", 1011)]
        [InlineData("ButtonClassic", "qrs", 0, "0,0", 1061)]
        public void FullLinesClearAlongEachAxisAndScore(string button, string axes, int bomb, string other, int points)
        {
            // Each line through (0,0) filled but that cell; another cell (or none); a bomb on the r line.
            string[] line = AllBut((q, r) => q == 0 && r == 0 || !(axes.Contains("q") && q == 0 || axes.Contains("r") && r == 0 || axes.Contains("s") && q + r == 0));
            // The bomb is put on (3,0), a cell of the r line; appending "0,0" as other and then
            // filtering "0,0" out means no extra cell, and the centre always stays free for the
            // one-cell block.
            string[] cells = line.Select(c => c == "3,0" && bomb > 0 ? c + "," + bomb : c).Append(other).Where(c => c != "0,0").ToArray();
            using (Play play = Resume(button, Saved(Cells(cells), 0, "0,0")))
            {
                string shown = play.Run("drag 1 0 0", "wait 2", "show");
                Assert.DoesNotContain("exception", shown);
                Assert.Contains("TextPointsScored: " + points, shown);
                // Every cell but other is empty afterwards; the cell text is the failure message,
                // so a leftover cell is named.
                Assert.All(AllBut((q, r) => false).Where(c => c != other), c => Assert.False(Filled(int.Parse(c.Split(',')[0]), int.Parse(c.Split(',')[1])), c));
                Assert.Equal(other != "0,0", Filled(1, -2));
                // One combo per cleared line, so the count equals the number of axes.
                Assert.Equal(axes.Length, GameControllerHex.instance.numCombo);
                Assert.Equal(GameController.GameState.Playing, GameControllerHex.gameState);
            }
        }

        [Fact]
        public void TheBestScoreIsKeptPerHexMode()
        {
            // The r = 0 line is full except (0,0), plus one cell at (2,-2); the one-cell block
            // clears the line for 11 points.
            using (Play play = Resume("ButtonBombMode", Saved(Cells(AllBut((q, r) => r != 0 || q == 0).Append("2,-2").ToArray()), 0, "0,0")))
            {
                play.Run("drag 1 0 0", "quit");
                play.Start();
                string shown = play.Run("click CanvasMainMenu.ButtonPlayHex", "show");
                Assert.Contains("TextHighscore Bomb: 11", shown);
                Assert.Contains("TextHighscore Classic: 0", shown);
                // The hex bomb best is kept apart from the square bomb best, which stays 0.
                Assert.Equal(0, GameData.GetSharedGamedata().GetBestScore1010(GameController.GameMode.Bomb));
            }
        }

        [Theory]
        [InlineData("ButtonRotateMode", "1: 0,0 1,-1")]
        [InlineData("ButtonClassic", "1: 0,0 1,0")]
        public void ATapTurnsTheBlockBy60DegreesInTheRotateMode(string button, string tray)
        {
            // A tap in the rotate mode turns the offset (1,0,-1) into (1,-1,0), one 60-degree
            // step; in the classic mode the same tap leaves the block as it was.
            using (Play play = Resume(button, Saved(Cells(), 0, "0,0 1,0", "0,0")))
            {
                string shown = play.Run("tap 1", "show");
                Assert.Contains(tray, shown);
                Assert.Contains("TextPointsScored: 0", shown);
            }
        }

        [Fact]
        public void BombsCountDownAndExplodeIntoTheGameOverPopup()
        {
            // A bomb of 2 at (-4,4), score 40, three one-cell blocks, and the bomb counter set so
            // the next block brings a new bomb.
            GameProgressHex saved = Saved(Cells("-4,4,2"), 40, "0,0", "0,0", "0,0");
            saved.bombGenerateCount = 4;
            using (Play play = Resume("ButtonBombMode", saved))
            {
                string shown = play.Run("drag 1 0 0", "show");
                // The saved bomb went from 2 to 1; the fifth block put a new bomb of 9 on a filled cell.
                Assert.Equal("1....", Row(shown, 4));
                Assert.Equal("....9....", Row(shown, 0));
                Assert.DoesNotContain("GameOver", shown);
                // The next block brings the saved bomb to zero: the game-over popup opens with no
                // hat button, the final score is 40 plus the two placed cells, and the saved bomb
                // game is cleared.
                shown = play.Run("drag 1 2 -2", "wait 3", "show");
                Assert.Contains("CanvasGameOverUseHat", shown);
                Assert.DoesNotContain("ButtonHat", shown);
                Assert.Contains("TextFinalPoints: 42", shown);
                Assert.True(Object.FindObjectOfType<CanvasGameOverContinue>().isBombExplode);
                Assert.Null(ProgressData.GetSharedProgressData().progressBombHex);
            }
        }

        [Fact]
        public void NoMoveLeadsToTheContinueOfferThenTheGameOverPopup()
        {
            // Two free cells the block fits only turned, which the classic mode cannot do; the square game's saved
            // classic game must survive the hex offer.
            using (Play play = Resume("ButtonClassic", Saved(Cells(AllBut((q, r) => q == 0 && r <= 1 && r >= 0)), 120, "0,0 1,0"),
                () => ProgressData.SaveGameProgress1010(new GameProgress1010())))
            {
                // After the offer the hex classic slot is empty while the square classic game
                // saved by the before action is still there.
                string shown = play.Run("wait 2", "show");
                Assert.Contains("(cannot fit)", shown);
                Assert.Contains("TextContinue: CONTINUE?", shown);
                Assert.Contains("ButtonHat", shown);
                Assert.Null(ProgressData.GetSharedProgressData().progressClassicHex);
                Assert.NotNull(ProgressData.GetGameProgress1010(GameController.GameMode.Classic));
                shown = play.Run("click CanvasGameOverContinue.ButtonNo", "wait 2", "show");
                Assert.Contains("TextFinalPoints: 120", shown);
                Assert.Equal(GameController.GameState.GameOver, GameControllerHex.gameState);
                // Declining ends the game at the saved 120 points, which becomes the hex best
                // score.
                Assert.Equal(120, GameData.GetSharedGamedata().bestScoredHex);
            }
        }

        [Fact]
        public void AfterOneHatAndOneVideoContinueTheNextNoMoveEndsTheGame()
        {
            // A full board with a two-cell block: every check finds no move, so the continue offer
            // comes back after each continue.
            using (Play play = Resume("ButtonClassic", Saved(Cells(AllBut((q, r) => false)), 0, "0,0 1,0")))
            {
                // After the hat continue the offer changes to watching a video.
                Assert.Contains("WATCH A VIDEO", play.Run("wait 2", "click CanvasGameOverContinue.ButtonUseMagicHat", "wait 4", "show"));
                string shown = play.Run("click CanvasGameOverContinue.ButtonWatchVideo", "wait 4", "show");
                // After both continues the next no-move goes straight to the game-over popup with
                // no CONTINUE offer.
                Assert.Contains("CanvasGameOverUseHat(Clone)", shown);
                Assert.DoesNotContain("CONTINUE?", shown);
            }
        }

        [Fact]
        public void TheUnfinishedGameIsSavedAndResumedPerMode()
        {
            using (Play play = Play.AtMainMenu())
            {
                // Places a dealt block so the score is no longer 0, then records the rows, the
                // tray and the score before quitting.
                string before = play.Run("click CanvasMainMenu.ButtonPlayHex", "click CanvasSelectMode.ButtonClassic",
                    "click CanvasTutorial.HidePanelMain", "drag 2 0 0", "show");
                string tray = before.Substring(before.IndexOf("tray"));
                play.Run("quit");
                play.Start();
                string menu = play.Run("click CanvasMainMenu.ButtonPlayHex", "show");
                string after = play.Run("click CanvasSelectMode.ButtonClassic", "show");
                string score = Regex.Match(before, @"TextPointsScored: (\d+)").Groups[1].Value;
                Assert.NotEqual("0", score);
                // The hex menu shows the saved score for the classic mode only, as no bomb game
                // was saved.
                Assert.Contains("TextScore Classic: \tScore: " + score, menu);
                Assert.DoesNotContain("TextScore Bomb", menu);
                Assert.Contains("TextPointsScored: " + score, after);
                Assert.Equal(tray, after.Substring(after.IndexOf("tray")));
                for (int r = -N; r <= N; r++)
                {
                    Assert.Equal(Row(before, r), Row(after, r));
                }
                // A fresh start opening the bomb mode gets a new game, not the classic one.
                play.Start();
                string bomb = play.Run("click CanvasMainMenu.ButtonPlayHex", "click CanvasSelectMode.ButtonBombMode", "show");
                Assert.Contains("TextPointsScored: 0", bomb);
                Assert.Equal(".........", Row(bomb, 0));
            }
        }

        [Fact]
        public void HexPlayTimeIsCountedUnderTheHexKeyAndLeavesTheSquaresAlone()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", "wait 15",
                    "click GameController.PauseGame", "click CanvasPause.BackToHome");
                play.Run("click CanvasMainMenu.ButtonPlayHex", "click CanvasSelectMode.ButtonClassic", "click CanvasTutorial.HidePanelMain", "drag 1 0 0", "wait 5", "quit");
                int hex = PlayerPrefs.GetInt("firebase_game_play_hex_classic");
                // Hex classic time was saved under its own key by the time of the quit.
                Assert.NotEqual(0, hex);
                play.Start();
                play.Run("click CanvasMainMenu.ButtonPlayHex", "click CanvasSelectMode.ButtonClassic", "wait 10");
                // Ten more seconds of hex classic play add exactly 10 to the hex key.
                Assert.Equal(hex + 10, PlayerPrefs.GetInt("firebase_game_play_hex_classic"));
                Assert.Equal(10, PlayerPrefs.GetInt("firebase_game_play_square_classic"));
            }
        }

        [Theory]
        [InlineData(4, 0, "0,0 1,0", false)]
        [InlineData(0, 4, "0,0 0,1", false)]
        [InlineData(3, 1, "0,0 0,1", false)]
        [InlineData(-4, 4, "0,0 1,0", true)]
        [InlineData(0, 0, "1,0", false)]
        public void ABlockFitsOnlyInsideAllThreeBoundsOnEmptyCells(int q, int r, string offsets, bool fits)
        {
            using (Play play = Resume("ButtonClassic", Saved(Cells("1,0"), 0, "0,0")))
            {
                Assert.Equal(fits, Board.CheckBlockCanFillInBoardWithIndex(Block(offsets).points, new Hex(q, r, -q - r)));
            }
        }

        [Fact]
        public void TheBoardIsPrintedTopRowFirstWithTheIdleHintMarked()
        {
            // The top row r=4 (q -4..0) is free but for q=-4: the line block fits there only.
            using (Play play = Resume("ButtonClassic", Saved(Cells(AllBut((q, r) => r == 4 && q > -4)), 0, "-1,0 0,0 1,0 2,0")))
            {
                // The wait lets the idle hint appear: 'o' marks the four cells q -3..0 where the
                // line block fits, next to the filled q = -4.
                string shown = play.Run("wait 2", "show");
                // The first row after the board header is r = 4, the top row.
                Assert.Matches(@"board hex radius 4 [^\n]*\n +r +4 ", shown);
                Assert.Equal("#oooo", Row(shown, 4));
                Assert.Equal("######", Row(shown, 3));
            }
        }

        [Fact]
        public void AFitWhoseCentreLiesOffTheBoardIsNoGameOver()
        {
            // Only the top row r=4 is free; the line block's cells all sit one row below its centre.
            using (Play play = Resume("ButtonClassic", Saved(Cells(AllBut((q, r) => r == 4)), 0, "-1,-1 0,-1 1,-1 2,-1")))
            {
                string shown = play.Run("wait 2", "show");
                Assert.DoesNotContain("(cannot fit)", shown);
                Assert.DoesNotContain("GameOver", shown);
                Hex at;
                int turns;
                Assert.NotNull(Board.CheckGameOver(out at, out turns));
                // The four offsets all sit at r - 1, so the fit found has its centre at r = 5,
                // past the radius, while its cells cover row 4.
                Assert.Equal(5, at.r);
            }
        }

        [Fact]
        public void ABlockIsDraggedToAFitWhoseCentreLiesOffTheBoard()
        {
            // Only the top row r=4 is free; the line block fits with its centre at q=-3 r=5.
            using (Play play = Resume("ButtonClassic", Saved(Cells(AllBut((q, r) => r == 4)), 0, "-1,-1 0,-1 1,-1 2,-1")))
            {
                // Centred at (-3,5) the block fills q -4..-1 on row 4, all free, so the drop
                // scores without an error.
                Assert.DoesNotContain("error", play.Run("drag 1 -3 5"));
                Assert.NotEqual(0, GameControllerHex.instance.pointsScored);
            }
        }
    }
}
