/*
 * Drives the player's social features (leaderboard sign-in and score posting, share rewards, the
 * medal bar and ranking popups, cloud saves and analytics) by typing commands into a Play session
 * and checking the printed output, the engine log and shared game data. AtGameOver builds a run
 * that ends at once: it signs in, saves a completely filled board with a chosen score, starts the
 * mode and declines the continue offer. Hats reads the magic-hat count, and Return imitates coming
 * back from a share app and claims any reward popup that this opened. Much of the state read here
 * is static (GameController, GameData, PlayerPrefs), so each test runs inside its own using block.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SocialTests
    {
        /// <summary>
        /// Matched against both the printed leaderboard and the "[gpg] ReportScore" log line, so it
        /// must equal the board id the player uses for classic mode.
        /// </summary>
        const string Classic = "YOUR_LEADERBOARD_1010_CLASSIC_ID";

        /// <summary>Signed in (the leaderboard button), in the mode's game on a board that the saved progress left full.</summary>
        static Play AtGameOver(string modeButton, GameController.GameMode mode, int score)
        {
            Play play = Play.AtMainMenu();
            // The first leaderboard click signs the player in, which later game-over scores need
            // in order to be posted; its output is ignored here.
            play.Run("click ButtonLeaderboard.OnClick");
            // The mode is set before saving because SaveGameProgress1010 picks the mode's slot
            // from it, as the per-mode slot test in SquareTests shows.
            GameController.gameMode = mode;
            TileData[,] full = new TileData[10, 10];
            // Cell i goes to column i % 10 and row i / 10, so i = 37 fills [7, 3]; all 100 cells
            // end up filled, and no block can fit when the game resumes.
            for (int i = 0; i < 100; i++)
            {
                full[i % 10, i / 10] = new TileData();
            }
            ProgressData.SaveGameProgress1010(new GameProgress1010 { matrix = full, pointsScored = score });
            // "wait 2" gives the no-moves check time to open the continue offer, and ButtonNo
            // declines it, leaving the Game Over screen.
            play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode." + modeButton, "wait 2", "click CanvasGameOverContinue.ButtonNo");
            return play;
        }

        static int Hats()
        {
            return GameData.GetSharedGamedata().numMagicHat;
        }

        /// <summary>Back from the share app; a reward popup that opens is claimed.</summary>
        static void Return(Play play)
        {
            // The popups already open are counted first, so that only a popup opened by the return
            // is claimed.
            int popups = UnityEngine.Object.FindObjectsOfType<CanvasAddMagicHat>().Length;
            // Pausing and then resuming imitates leaving for the share app and coming back, which
            // is when a share reward is paid.
            play.Run("pause", "resume");
            if (UnityEngine.Object.FindObjectsOfType<CanvasAddMagicHat>().Length > popups)
            {
                play.Run("click CanvasAddMagicHat.ButtonOK");
            }
        }

        [Fact]
        public void LeaderboardButtonsSignInShowTheBoardsAndPostTheBacklogOnce()
        {
            using (Play play = Play.AtMainMenu())
            {
                // The best score is set before signing in, so it is a backlog waiting to be
                // posted.
                GameData.GetSharedGamedata().bestScored = 700;
                // The first click only signs in and finds nothing posted yet.
                Assert.Contains("[leaderboard] no scores", play.Run("click ButtonLeaderboard.OnClick"));
                Assert.Contains(Classic + " 700", play.Run("click ButtonLeaderboard.OnClick"));
                GameData.GetSharedGamedata().bestScored = 900;
                // Raising the best to 900 without a game over posts nothing new; the board still
                // shows 700, so the backlog goes up once.
                Assert.Contains(Classic + " 700", play.Run("click ButtonLeaderboard.OnClick"));
                play.Run("quit");
                play.Start();
                // The sign-in is still in place after the session quits and restarts.
                Assert.True(Social.localUser.authenticated);
            }
        }

        [Theory]
        [InlineData("ButtonClassic", GameController.GameMode.Classic, Classic)]
        [InlineData("ButtonBombMode", GameController.GameMode.Bomb, "YOUR_LEADERBOARD_1010_BOMB_ID")]
        [InlineData("ButtonHardMode", GameController.GameMode.Hard, "YOUR_LEADERBOARD_1010_HARD_ID")]
        [InlineData("ButtonRotateMode", GameController.GameMode.CanRotate, "YOUR_LEADERBOARD_1010_ROTATE_ID")]
        public void GameOverPostsTheBestScoreToTheModesBoard(string button, GameController.GameMode mode, string board)
        {
            using (Play play = AtGameOver(button, mode, 1234))
            {
                Assert.Contains("GAME OVER", play.Run("show"));
                // The score of 1234 saved by AtGameOver appears on the board of the mode that was
                // played, and on no other mode's board.
                Assert.Contains(board + " 1234", play.Run("click CanvasGameOverContinue.BackToHome", "click ButtonLeaderboard.OnClick"));
            }
        }

        [Fact]
        public void PassingAThousandPointsPostsTheRunsScore()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click ButtonLeaderboard.OnClick", "click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic");
                // 999 means that any placement of at least one cell crosses 1000.
                GameController.instance.pointsScored = 999;
                play.Run("drag 1 0 0");
                int points = GameController.instance.pointsScored;
                Assert.True(points >= 1000);
                // The exact score of the run after the drag is what gets reported, not 1000.
                Assert.Contains("[gpg] ReportScore " + Classic + " " + points, EngineHost.Log);
            }
        }

        /// <summary>
        /// hatsAfterThreeShares minus 3 is the number of hats gained over three shares: 5 gives +1,
        /// +1, +2 (the second share, inside the wait, pays nothing), and 6 gives +1, +2, +3 (the
        /// main-menu Facebook button pays every time).
        /// </summary>
        [Theory]
        [InlineData(5, "click ButtonShareTwitter.OnClick")]
        [InlineData(5, "click CanvasMainMenu.ButtonMoreSettings", "click SoundMusicToogle.ShareFacebook fillwoodenblock")]
        [InlineData(5, "click CanvasMainMenu.ButtonMoreSettings", "click SoundMusicToogle.ShareTwitter fillwoodenblock")]
        [InlineData(6, "click ButtonShareFacebook.OnClick")]
        public void ShareShowsTheLinkAndPaysAHatOnReturnOncePerWaitTime(int hatsAfterThreeShares, params string[] share)
        {
            using (Play play = Play.AtMainMenu())
            {
                int hats = Hats();
                string shared = play.Run(share);
                // The shared text holds the store link with this app's identifier and the hashtag.
                Assert.Contains("details?id=" + Application.identifier + "&hashtags=fillwoodenblock", shared);
                // Nothing is paid when the share starts, only after the return.
                Assert.Equal(hats, Hats());
                Return(play);
                Assert.Equal(hats + 1, Hats());
                // Only the last command, the share click itself, is repeated.
                play.Run(share.Last());
                Return(play);
                Assert.Equal(hats + hatsAfterThreeShares - 4, Hats());
                // The wait has passed: the next share pays again.
                foreach (string key in new[] { "share_fb_time", "share_twitter_time" })
                {
                    // Only keys the shares have already written are backdated, so no new keys are
                    // created.
                    if (PlayerPrefs.HasKey(key))
                    {
                        // The time is moved one hour back and stored as the text of its
                        // DateTime.ToBinary value, so the wait counts as over.
                        PlayerPrefs.SetString(key, DateTime.Now.AddHours(-1).ToBinary().ToString());
                    }
                }
                play.Run(share.Last());
                Return(play);
                Assert.Equal(hats + hatsAfterThreeShares - 3, Hats());
            }
        }

        [Fact]
        public void GameOverShareSendsTheScreenshotOfTheRunAndPaysEachTime()
        {
            using (Play play = AtGameOver("ButtonClassic", GameController.GameMode.Classic, 1234))
            {
                int hats = Hats();
                string shared = play.Run("click ButtonShareFB.OnClick");
                Assert.Contains("[share] com.facebook.katana: https://play.google.com/store/apps/details?id=", shared);
                // Exactly one file is attached to the share.
                string file = NativeShare.LastShared.Files.Single();
                Assert.True(File.Exists(file));
                Assert.Equal(Path.Combine(play.DataDir, "screenshot.png"), file);
                // The square screenshot layout shows the score of the run, 1234.
                Assert.Equal("1234", GlobalServices.shareInstance.screenshotCapturerSquare.textScore.text);
                // The capture layout is hidden again once the screenshot is taken.
                Assert.False(GlobalServices.shareInstance.screenshotCapturerSquare.gameObject.activeSelf);
                Return(play);
                play.Run("click ButtonShareFB.OnClick");
                Return(play);
                // Game-over shares pay on each return, with no wait between them: two shares give
                // two hats.
                Assert.Equal(hats + 2, Hats());
            }
        }

        [Fact]
        public void MedalBarFillsWithTheScoreAndPassingATierOpensTheRankingPopup()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", "drag 1 0 0");
                CanvasMainGame bar = CanvasMainGame.instance;
                int points = GameController.instance.pointsScored;
                // Under the first tier, the bar's value is the score itself, compared to three
                // decimal places.
                Assert.Equal(points, bar.progressBar.Value, 3);
                Assert.Equal(bar.listMedalEnable[0], bar.medalCurrent.sprite);
                Assert.Contains("medal bar: " + points + "% (medal Enable0, next Disable1)", play.Run("show"));
                // At 100 points, the next drag passes the first medal tier; the ranking theory
                // shows 100 still on medal 0 and 101 on medal 1.
                GameController.instance.pointsScored = 100;
                string shown = play.Run("drag 2 5 5", "wait 2", "show");
                Assert.Contains("CanvasShowRanking(Clone)", shown);
                Assert.Contains("You are in top 50%", shown);
                // The bar and the ranking popup both switch to the second enabled medal.
                Assert.Equal(bar.listMedalEnable[1], bar.medalCurrent.sprite);
                Assert.Equal(bar.listMedalEnable[1], CanvasShowRanking.instance.imgCurrentMedal.sprite);
            }
        }

        [Fact]
        public void QuickMovesPastAMedalMarkLightTheMedalOnce()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic");
                GameController.instance.pointsScored = 100;
                // Two drags run back to back after the score is set to 100, so the medal mark is
                // crossed while the first move may still be settling.
                string shown = play.Run("drag 1 0 0", "drag 2 5 5", "wait 3", "show");
                Assert.DoesNotContain("exception", shown);
                // Only one ranking popup opens, even with two quick moves past the mark.
                Assert.Single(UnityEngine.Object.FindObjectsOfType<CanvasShowRanking>());
                Assert.Equal(CanvasMainGame.instance.listMedalEnable[1], CanvasMainGame.instance.medalCurrent.sprite);
            }
        }

        [Theory]
        [InlineData(100, 0, "You are in top 100%")]
        [InlineData(101, 1, "You are in top 50%")]
        [InlineData(600, 2, "You are in top 30%")]
        [InlineData(4001, 6, "You are in top 1%")]
        public void RankingNoticeOpensYourRankingForTheBestScoresMedal(int best, int medal, string top)
        {
            using (Play play = Play.AtMainMenu())
            {
                GameData.GetSharedGamedata().bestScored = best;
                // The notice prefab is created directly rather than waiting for the player to
                // raise it.
                UnityEngine.Object.Instantiate(GlobalServices.shareInstance.canvasRankingNotification);
                // The first wait lets the notice appear, and the later wait lets the ranking
                // screen open and scroll.
                string shown = play.Run("wait 1", "click CanvasShowNoti.ButtonCheckItNow", "wait 3", "show");
                Assert.Contains("CanvasYourRanking(Clone)", shown);
                Assert.Contains(top, shown);
                CanvasYourRanking ranking = CanvasYourRanking.instance;
                Image[] medals = ranking.scrollView.imgs;
                Assert.Equal(ranking.listMedalEnable[medal], medals[medal].sprite);
                // The medal after the current one shows as disabled; at the top medal, 6, the
                // index is clamped to 6 and that medal shows as enabled.
                Assert.Equal(medal < 6 ? ranking.listMedalDisable[medal + 1] : ranking.listMedalEnable[6], medals[Math.Min(medal + 1, 6)].sprite);
                // The medal strip scrolls 200 units to the left for each medal, so medal 2 puts
                // the panel at x = -400.
                Assert.Equal(-200 * medal, ranking.scrollView.panel.anchoredPosition.x, 1);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CloudSaveWritesAndReadsTheGameDataOnlyWhenSwitchedOn(bool on)
        {
            using (Play play = Play.AtMainMenu())
            {
                // Signing in first lets the cloud save run.
                play.Run("click ButtonLeaderboard.OnClick");
                VersionConfig.SAVE_GAME_DATA = on;
                // Toggling sound changes the game data, and the switch decides whether that change
                // is written to saves/game_data_2.bin.
                play.Run("click CanvasMainMenu.ButtonMoreSettings", "click SoundMusicToogle.ToogleSound");
                string save = Path.Combine(play.DataDir, "saves", "game_data_2.bin");
                Assert.Equal(on, File.Exists(save));
                GPG_CloudSaveSystem.Instance.LoadFromCloud();
                play.Run("wait 1");
                // The marker key for a cloud load is set only when cloud saving is switched on.
                Assert.Equal(on, PlayerPrefs.HasKey("gps_load_game_from_cloud"));
                if (on)
                {
                    // The saved bytes read back as GameData with sound off, which matches the
                    // toggle.
                    Assert.True(new GameData(File.ReadAllBytes(save)).isSoundOff);
                }
            }
        }

        [Fact]
        public void AnalyticsLogsTheGameOverAndPlayTimeCountsInTenSecondSteps()
        {
            using (Play play = Play.AtMainMenu())
            {
                play.Run("click ButtonLeaderboard.OnClick");
                Assert.Contains("home_ButtonLeaderboard", FirebaseAnalytics.Logged);
                play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", "wait 25");
                // After 25 seconds of play, the duration counts in whole 10-second steps, so it is
                // 20.
                Assert.Equal(20, FirebaseTracker.GetCurrentDuration());
                Assert.Equal(20, PlayerPrefs.GetInt("firebase_game_play_square_classic"));
            }
            // A second session ends a classic run at 9000, which is above the 4001 that reaches
            // the top-1% medal in the ranking theory.
            using (Play play = AtGameOver("ButtonClassic", GameController.GameMode.Classic, 9000))
            {
                Assert.Contains("screen Game Over", FirebaseAnalytics.Logged);
                Assert.Contains("game_over_at_top_1", FirebaseAnalytics.Logged);
                Assert.DoesNotContain("game_over_at_top_2", FirebaseAnalytics.Logged);
                // Declining the continue offer is logged under its own event.
                Assert.Contains("cv_gov_square_cont_select_no", FirebaseAnalytics.Logged);
            }
        }
    }
}
