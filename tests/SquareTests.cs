// Square board: play, game over, continue, save and resume, pause (issue 6).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests square-board play through typed commands, and then checks the rules those commands
    /// rest on by calling the board and save code directly.
    /// </summary>
    public class SquareTests
    {
        /// <summary>
        /// With "false", the play button opens the mode selection; a mode button must follow to
        /// start or resume a game.
        /// </summary>
        const string PlayClassic = "click CanvasMainMenu.ButtonPlay false";
        /// <summary>
        /// Block shapes as 0/1 matrices: One is a single cell, Square is 2x2 and Bar3 is three
        /// cells in one row of the matrix.
        /// </summary>
        static readonly int[,] One = { { 1 } }, Square = { { 1, 1 }, { 1, 1 } }, Bar3 = { { 1, 1, 1 } };

        /// <summary>Saves an unfinished classic game (board cells [x, y], score, tray) and opens it from the main menu.</summary>
        static Play Resume(Func<int, int, bool> filled, int points, params int[][,] tray)
        {
            // Leaves the player with 3 magic hats.
            return Resume(3, filled, points, tray);
        }

        /// <summary>
        /// The hats and PlayerPrefs are saved before the restart so the new session loads them
        /// along with the saved progress.
        /// </summary>
        static Play Resume(int hats, Func<int, int, bool> filled, int points, params int[][,] tray)
        {
            Play play = Play.AtMainMenu();
            GameData.GetSharedGamedata().numMagicHat = hats;
            GameData.GetSharedGamedata().Save();
            PlayerPrefs.Save();
            // The board is indexed [x, y]; a filled cell gets a TileData and an empty one stays
            // null.
            TileData[,] m = new TileData[10, 10];
            for (int x = 0; x < 10; x++)
                for (int y = 0; y < 10; y++)
                    m[x, y] = filled(x, y) ? new TileData(1) : null;
            ProgressData.GetSharedProgressData().progressClassic = new GameProgress1010
            {
                matrix = m, pointsScored = points, blockList = tray.Select(b => new BlockData(b, 2)).ToArray()
            };
            // The progress is written before Start, so the new session loads it and the classic
            // button resumes it instead of dealing a fresh game.
            SaveLoadProgress.SaveGame();
            play.Start();
            play.Run(PlayClassic, "click CanvasSelectMode.ButtonClassic");
            return play;
        }

        static string Board(string shown)
        {
            // Keeps the text from the board header onward; if there is no header, IndexOf returns
            // -1 and Substring throws.
            return shown.Substring(shown.IndexOf("board 10x10"));
        }

        static int Filled(string shown)
        {
            string board = Board(shown);
            // Only the '#' between the line after the header and "tray:" are counted, because tray
            // blocks are printed with '#' too.
            return board.Substring(board.IndexOf('\n'), board.IndexOf("tray:") - board.IndexOf('\n')).Count(c => c == '#');
        }

        /// <summary>
        /// Shorthand for the live controller of the current game scene.
        /// </summary>
        static GameController Gc { get { return GameController.instance; } }

        // ---- jobs, through the player ----

        [Fact]
        public void NewGameDealsThreeBlocksAndADragPlacesOneAndScoresIt()
        {
            using (Play play = Play.AtMainMenu())
            {
                string shown = play.Run(PlayClassic, "click CanvasSelectMode.ButtonClassic", "show");
                Assert.Contains("scene: GameScene", shown);
                Assert.Contains("TextPointsScored: 0", shown);
                Assert.Equal(0, Filled(shown));
                // Each of the three tray slots holds a block.
                Assert.DoesNotContain("(empty)", shown);
                shown = play.Run("drag 1 0 0", "show");
                int cells = Filled(shown);
                // The dealt block's size is unknown, so any count from 1 to 9 cells is accepted.
                Assert.InRange(cells, 1, 9);
                // No line can be completed on an empty board, so the score equals the cells placed
                // and the best score follows it.
                Assert.Contains("TextPointsScored: " + cells, shown);
                Assert.Contains("TextBestScore: " + cells, shown);
                // Slot 1 is emptied by the drag; the tray slots are numbered from 1, like the drag
                // argument.
                Assert.Contains("1: (empty)", shown);
            }
        }

        [Fact]
        public void ABlockThatDoesNotFitGoesBackAndAFullCrossClearsWithAComboBonusAndHat()
        {
            // Column 0 and row 0 are full but for the corner.
            using (Play play = Resume((x, y) => (x == 0) != (y == 0), 0, One, Square, Bar3))
            {
                string before = play.Run("show");
                // The 2x2 block dropped at (9, 9) would run off the board, so it goes back and
                // neither the board nor the score changes.
                string shown = play.Run("drag 2 9 9", "show");
                Assert.Equal(Board(before), Board(shown));
                Assert.Contains("TextPointsScored: 0", shown);

                // The single cell in the corner completes column 0 and row 0 together.
                shown = play.Run("drag 1 0 0", "wait 3", "show");
                Assert.Contains("[haptic] LightImpact", shown);
                Assert.Equal(0, Filled(shown));
                // 1 cell + 30 for two lines + 1000 for a cleared board, which gives a hat.
                Assert.Contains("TextPointsScored: 1031", shown);
                Assert.Contains("TextBestScore: 1031", shown);
                // The cleared board pays one hat on top of the 3 that Resume gives.
                Assert.Contains("magic hats: 4", shown);
                Assert.Equal(2, Gc.numCombo);
                // The combo art is named after the line count, followed by a 0 or 1 variant.
                Assert.Matches("^2_[01]$", Gc.comboMessage.sprite.name);
            }
        }

        [Fact]
        public void TheIdleHintShowsTheOnlyPlaceThatFits()
        {
            // Only column 0 has free cells (rows 0 to 3), so the 1x4 bar fits in just one place,
            // and the Squares, being two cells wide, fit nowhere.
            using (Play play = Resume((x, y) => x != 0 || y > 3, 0, new int[,] { { 1, 1, 1, 1 } }, Square, Square))
            {
                // Counts active tiles whose sprite is the board's hint sprite.
                Func<int> hints = () => EngineHost.AllObjects.Count(g => g != null && g.activeInHierarchy
                    && g.GetComponent<Tile>() != null && g.GetComponent<Tile>().sp.sprite == Gc.boardMono.spriteHint);
                string shown = play.Run("wait 2", "show");
                Assert.Equal(4, hints());
                // The first five printed rows show hint marks 'o' in exactly the four free cells
                // of column 0.
                Assert.Equal(new[] { "o#########", "o#########", "o#########", "o#########", "##########" }, Regex.Matches(shown, @"^ +\d ([o#]+)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).Take(5));
                play.Run("drag 1 0 0");
                // Placing the block clears the hint.
                Assert.Equal(0, hints());
            }
        }

        [Fact]
        public void ClickPressesOnlyAButtonOnTheScreenThatCallsTheHandler()
        {
            // On the checkerboard no Square or Bar3 fits, and with 0 hats the continue offer is a
            // video.
            using (Play play = Resume(0, (x, y) => (x + y) % 2 == 0, 0, Square, Square, Bar3))
            {
                // "show" lists each button next to the click command that presses it.
                Assert.Contains("ButtonVideo: click CanvasGameOverContinue.ButtonWatchVideo", play.Run("wait 2", "show"));
                // The hat button is not on the screen with 0 hats, and the other two handlers have
                // no button here, so all three clicks are refused.
                string refused = play.Run("click CanvasGameOverContinue.ButtonUseMagicHat", "click Purchaser.RemoveAds", "click GlobalServices.AddRewardedMagicHats 50", "show");
                Assert.Equal(3, Regex.Matches(refused, "error: no button on the screen calls").Count);
                Assert.Contains("WATCH A VIDEO", refused);
                Assert.Equal(0, GameData.GetSharedGamedata().numMagicHat);
                // The refused purchase leaves ads switched on, and the refused reward adds no
                // hats.
                Assert.True(GameData.GetSharedGamedata().isAdmobEnable);
            }
        }

        [Fact]
        public void ShowLeavesOutThePanelsMovedOffTheScreen()
        {
            using (Play play = Resume((x, y) => (x + y) % 2 == 0, 0, Square, Square, Bar3))
            {
                string offer = play.Run("wait 2", "show");
                Assert.Contains("TextContinue: CONTINUE?", offer);
                // The final-score panel is moved off the screen while the offer shows, so it is
                // left out.
                Assert.DoesNotContain("TextFinalPoints", offer);
                Assert.DoesNotContain("ButtonRestart", offer);
                string over = play.Run("click CanvasGameOverContinue.ButtonNo", "show");
                Assert.Contains("TextFinalPoints: 0", over);
                Assert.Contains("ButtonRestart: click CanvasGameOverContinue.RestartGame", over);
                Assert.DoesNotContain("CONTINUE?", over);
                Assert.DoesNotContain("ButtonNo", over);
            }
        }

        [Theory]
        [InlineData(3, "click CanvasGameOverContinue.ButtonUseMagicHat", "USE A MAGIC HAT", 2)]
        [InlineData(0, "click CanvasGameOverContinue.ButtonWatchVideo", "WATCH A VIDEO", 0)]
        public void NoMovesOffersToContinueAndTheOfferSwapsTheBiggestBlock(int hats, string accept, string offer, int hatsAfter)
        {
            // The hats decide which offer shows: 3 hats give the hat offer, which costs one, and 0
            // hats give the video, which costs none.
            using (Play play = Resume(hats, (x, y) => (x + y) % 2 == 0, 0, Square, Square, Bar3))
            {
                string shown = play.Run("wait 2", "show");
                Assert.Contains("CanvasGameOverUseHat(Clone)", shown);
                Assert.Contains(offer, shown);
                // The game is paused while the offer is open.
                Assert.Equal(GameController.GameState.Pause, GameController.gameState);
                shown = play.Run(accept, "wait 2", "show");
                Assert.DoesNotContain("CanvasGameOverUseHat", shown);
                Assert.Contains("magic hats: " + hatsAfter, shown);
                // The first of the two Squares, the biggest blocks, has become a single cell,
                // while slot 2's Square still cannot fit.
                Assert.Matches(new Regex(@"1:\s+#\s+2: \(cannot fit\)"), shown);
                Assert.Equal(GameController.GameState.Playing, GameController.gameState);
            }
        }

        [Fact]
        public void AVideoClosedBeforeItsRewardEndsTheGame()
        {
            using (Play play = Resume(0, (x, y) => (x + y) % 2 == 0, 120, Square, Square, Bar3))
            {
                Assert.Contains("WATCH A VIDEO", play.Run("wait 2", "show"));
                // Makes the next video close before it pays its reward.
                GoogleMobileAds.Api.RewardBasedVideoAd.ClosedEarly = true;
                string shown = play.Run("click CanvasGameOverContinue.ButtonWatchVideo", "wait 2", "show");
                Assert.Contains("TextFinalPoints: 120", shown);
                Assert.Equal(120, GameData.GetSharedGamedata().bestScored);
                // The game ends, the best score becomes the run's 120, and the saved progress for
                // the mode is removed.
                Assert.Null(ProgressData.GetSharedProgressData().progressClassic);
            }
        }

        [Fact]
        public void AfterOneHatAndOneVideoContinueTheNextNoMovesEndsTheGame()
        {
            // Every cell is filled, so no block fits, even after a continue swaps the biggest
            // block for a single cell.
            using (Play play = Resume((x, y) => true, 0, Square, Square, Bar3))
            {
                // After a hat continue, the next no-moves offers only the video.
                Assert.Contains("WATCH A VIDEO", play.Run("wait 2", "click CanvasGameOverContinue.ButtonUseMagicHat", "wait 4", "show"));
                string shown = play.Run("click CanvasGameOverContinue.ButtonWatchVideo", "wait 4", "show");
                Assert.Contains("CanvasGameOverUseHat(Clone)", shown);
                // After the video continue, the next no-moves shows the game-over panel with no
                // third offer.
                Assert.DoesNotContain("CONTINUE?", shown);
            }
        }

        [Fact]
        public void GameOverShowsTheScoreKeepsTheBestPerModeAndItsButtonsWork()
        {
            using (Play play = Resume((x, y) => (x + y) % 2 == 0, 120, One, Square, Bar3))
            {
                // (1, 0) is empty on this checkerboard, so the single cell adds 1 point (120 + 1 =
                // 121), after which nothing fits.
                string shown = play.Run("drag 1 1 0", "wait 2", "click CanvasGameOverContinue.ButtonNo", "show");
                Assert.Contains("TextFinalPoints: 121", shown);
                Assert.Contains("TextBest: 121", shown);
                Assert.Equal(121, GameData.GetSharedGamedata().bestScored);
                // Only the classic best changes; the bomb best stays 0.
                Assert.Equal(0, GameData.GetSharedGamedata().bestScoredBomb);
                Assert.Null(ProgressData.GetSharedProgressData().progressClassic);

                Assert.Contains("CanvasSelectModeSquareFW(Clone)", play.Run("click CanvasGameOverContinue.ShowSelectModes", "show"));
                shown = play.Run("click CanvasSelectMode.HidePanelMain", "click CanvasGameOverContinue.RestartGame", "show");
                Assert.DoesNotContain("CanvasGameOver", shown);
                Assert.Contains("TextPointsScored: 0", shown);
                Assert.Contains("TextBestScore: 121", shown);
                Assert.Equal(0, Filled(shown));
                play.Run("quit");
                play.Start();
                // After a restart of the session, the mode selection shows the kept classic best.
                Assert.Contains("TextHighscore Classic: 121", play.Run(PlayClassic, "show"));
            }
        }

        [Fact]
        public void GameOverHomeLeavesForTheMenuAndTheFinishedGameIsNotResumed()
        {
            using (Play play = Resume((x, y) => (x + y) % 2 == 0, 120, Square, Square, Bar3))
            {
                string shown = play.Run("wait 2", "click CanvasGameOverContinue.ButtonNo", "click CanvasGameOverContinue.BackToHome", "show");
                Assert.Contains("scene: MainMenuScene", shown);
                shown = play.Run(PlayClassic, "click CanvasSelectMode.ButtonClassic", "show");
                // The finished game left no saved progress, so a fresh board is dealt.
                Assert.Equal(0, Filled(shown));
                Assert.Contains("TextPointsScored: 0", shown);
                Assert.DoesNotContain("CanvasGameOver", shown);
            }
        }

        [Fact]
        public void AQuitGameComesBackWithItsBoardTrayScoreHatsAndSettings()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click CanvasMainMenu.ButtonMoreSettings", "click SoundMusicToogle.ToogleSound");
                string shown = play.Run(PlayClassic, "click CanvasSelectMode.ButtonClassic", "drag 1 0 0", "drag 2 5 5", "show");
                string board = Board(shown);
                string score = Regex.Match(shown, "TextPointsScored: [0-9]+").Value;
                // Progress is saved during play, before the quit.
                Assert.True(File.Exists(Path.Combine(play.DataDir, "progress.gd")));
                play.Run("quit");

                play.Start();
                shown = play.Run(PlayClassic, "click CanvasSelectMode.ButtonClassic", "show");
                // The board part above the tray is the same after the reload.
                Assert.Equal(board.Substring(0, board.IndexOf("tray:")), Board(shown).Substring(0, Board(shown).IndexOf("tray:")));
                // The tray keeps its blocks but packs them to the left.
                Assert.Equal(Regex.Replace(board, @"\s+\d: \(empty\)", ""), Regex.Replace(Board(shown), @"\s+\d: \(empty\)", "").Replace("  1:", "  3:"));
                Assert.Contains(score, shown);
                Assert.Contains(score.Replace("TextPointsScored", "TextBestScore"), shown);
                Assert.True(GameData.GetSharedGamedata().isSoundOff);
            }
        }

        [Fact]
        public void ThePausePopupResumesRestartsGoesHomeAndItsPurchasesStayUnpaid()
        {
            using (Play play = Resume((x, y) => x == 9, 50, One, Square, Bar3))
            {
                // The pause popup hides the tray and pauses the game.
                string shown = play.Run("click GameController.PauseGame", "show");
                Assert.Contains("CanvasPause(Clone)", shown);
                Assert.DoesNotContain("CanvasItems", shown);
                Assert.Equal(GameController.GameState.Pause, GameController.gameState);

                shown = play.Run("click CanvasPause.ButtonBuyMagicHat", "click CanvasPause.ButtonShowShopNow", "show");
                // The store declines the purchase, and the hat count stays at 3.
                Assert.Contains("[iap] declined fillwooden.3_magic_hats", shown);
                Assert.Contains("CanvasShop FW(Clone)", shown);
                Assert.Contains("magic hats: 3", shown);

                shown = play.Run("click CanvasShop.HidePanelMain", "click CanvasPause.HidePanelMain", "show");
                Assert.DoesNotContain("CanvasPause", shown);
                Assert.Contains("CanvasItems", shown);
                Assert.Equal(GameController.GameState.Playing, GameController.gameState);
                // Column 9 of the saved board, 10 cells, is still in place after the popups close.
                Assert.Equal(10, Filled(shown));

                shown = play.Run("click GameController.PauseGame", "click CanvasPause.RestartGame", "show");
                Assert.Equal(0, Filled(shown));
                Assert.Contains("TextPointsScored: 0", shown);

                shown = play.Run("drag 1 0 0", "click GameController.PauseGame", "click CanvasPause.BackToHome", "show");
                Assert.Contains("scene: MainMenuScene", shown);
                // A game left through the pause menu is unfinished, so its progress stays saved.
                Assert.NotNull(ProgressData.GetSharedProgressData().progressClassic);
            }
        }
    
        // ---- the rules they rest on ----

        static readonly int[][,] Shapes = { Square, Bar3, new int[,] { { 1, 0 }, { 1, 1 } } };

        /// <summary>
        /// Only (5, 5) is filled. The Square fits at (0, 0), but not at (9, 9) (it would leave the
        /// board), at (4, 4) (it would cover (5, 5)) or at (-1, 0). The L at (5, 4) spans (5, 5)
        /// yet fits, so only its filled cells are checked.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 0, true)]
        [InlineData(0, 9, 9, false)]
        [InlineData(0, 4, 4, false)]
        [InlineData(0, -1, 0, false)]
        [InlineData(2, 5, 4, true)]
        public void ABlockFitsOnlyOnEmptyCellsInsideTheBoard(int shape, int x, int y, bool fits)
        {
            using (Play play = Resume((i, j) => i == 5 && j == 5, 0, One, Square, Bar3))
            {
                Assert.Equal(fits, Gc.boardMono.CheckMatrixCanFillInBoardWithIndex(Shapes[shape], new Vector2(x, y)));
            }
        }

        /// <summary>
        /// The score is the cells placed plus 10 times the triangular number of the lines cleared:
        /// 3 lines give 3 + 10 × 6 = 63.
        /// </summary>
        [Theory]
        [InlineData(1, 11)]
        [InlineData(2, 32)]
        [InlineData(3, 63)]
        [InlineData(4, 104)]
        [InlineData(5, 155)]
        [InlineData(6, 216)]
        public void AMoveScoresItsCellsPlusTheLineTable(int lines, int points)
        {
            // A bar with one cell for each line, so the cells placed equal the line count.
            int[,] bar = new int[lines, 1];
            for (int i = 0; i < lines; i++) bar[i, 0] = 1;
            // Columns below `lines` are full except row 0, so the bar at (0, 0) completes each of
            // them; the filled (9, 9) keeps the board from emptying and earning the cleared-board
            // bonus.
            using (Play play = Resume((x, y) => (x < lines && y > 0) || (x == 9 && y == 9), 0, bar, Square, Square))
            {
                string shown = play.Run("drag 1 0 0", "show");
                Assert.Contains("TextPointsScored: " + points, shown);
                Assert.Equal(1, Filled(shown));
                // The combo art for more than five lines is the five's.
                Assert.Equal(Math.Min(lines, 5), Gc.numCombo);
            }
        }

        [Theory]
        [InlineData(1999, 4)]
        public void AHatIsEarnedForEachThousandPointsPassed(int points, int hats)
        {
            // 1999 plus the single cell makes 2000, which passes a thousand and pays one hat on
            // top of the 3.
            using (Play play = Resume((x, y) => x == 9 && y == 9, points, One, Square, Square))
            {
                Assert.Contains("magic hats: " + hats, play.Run("drag 1 0 0", "wait 3", "show"));
            }
        }

        [Fact]
        public void TheGameIsOverOnlyWhenNoBlockInTheTrayFits()
        {
            // The Square fits nowhere on the checkerboard, but the single cell does, so the game
            // goes on.
            using (Play play = Resume((x, y) => (x + y) % 2 == 0, 0, Square, One))
            {
                string shown = play.Run("wait 2", "show");
                Assert.Contains("1: (cannot fit)", shown);
                Assert.DoesNotContain("2: (cannot fit)", shown);
                Assert.DoesNotContain("CanvasGameOver", shown);
                // Once the single cell is placed on the empty (1, 0), only the Square is left, and
                // it cannot fit, so the game ends.
                shown = play.Run("drag 2 1 0", "wait 2", "show");
                Assert.Contains("CanvasGameOverUseHat(Clone)", shown);
            }
        }

        [Fact]
        public void EachModeSavesToItsOwnSlotAndABrokenSaveFileStartsAfresh()
        {
            using (Play play = Resume((x, y) => x == 9, 50, One, Square, Bar3))
            {
                GameProgress1010 classic = ProgressData.GetSharedProgressData().progressClassic;
                GameController.gameMode = GameController.GameMode.Bomb;
                // The current game is saved with the mode set to Bomb, so it lands in the bomb
                // slot beside the classic one.
                ProgressData.SaveGameProgress1010(GameProgress1010.GetGameProgress(Gc));
                GameController.gameMode = GameController.GameMode.Classic;
                ProgressData read = SaveLoadProgress.LoadGame2();
                Assert.Equal(50, read.progressBomb.pointsScored);
                Assert.Equal(3, read.progressBomb.blockList.Length);
                // The bomb slot keeps the 10 filled cells of column 9.
                Assert.Equal(10, read.progressBomb.matrix.Cast<TileData>().Count(t => t != null));
                Assert.Equal(classic.pointsScored, read.progressClassic.pointsScored);

                // A file that cannot be read as a save gives empty slots rather than an error.
                File.WriteAllText(Path.Combine(play.DataDir, "progress.gd"), "not a save");
                read = SaveLoadProgress.LoadGame2();
                Assert.Null(read.progressClassic);
                Assert.Null(read.progressBomb);
            }
        }

        [Fact]
        public void GameOverRateOpensTheStoreAndHoldingReviewShowsTheBoard()
        {
            using (Play play = Resume((x, y) => (x + y) % 2 == 0, 120, Square, Square, Bar3))
            {
                Assert.Contains("opened: market://details?id=", play.Run("wait 2", "click CanvasGameOverContinue.ButtonNo", "click ButtonRate.OnClick"));
                // While ButtonReview is held, the game-over panel is hidden so the board shows;
                // releasing it brings the panel back.
                Assert.DoesNotContain("TextFinalPoints", play.Run("hold ButtonReview", "show"));
                Assert.Contains("TextFinalPoints: 120", play.Run("release", "show"));
            }
        }
    }
}
