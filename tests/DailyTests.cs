/*
 * Tests the daily challenge: it is unlocked by reaching 1100 points in a classic square game, and
 * is then a timed game that is won by clearing all the ice. It also covers losing on time or on no
 * moves, the hat reward for a win and the menu countdown to the next allowed play. Unlocked writes
 * the unlock key and restarts so the menu reads it at launch. StartDaily opens the intro and
 * starts the game, returning all text shown on the way. Ice counts the ice cells on the last
 * printed board.
 */
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DailyTests
    {
        /// <summary>On the main menu with the daily mode unlocked (the key as UnlockDailyMode stores it).</summary>
        static Play Unlocked()
        {
            Play play = Play.AtMainMenu();
            // The key is saved and Start relaunches, so the menu finds the mode unlocked when it
            // loads; Start's returned Play is what the helper hands back.
            PlayerPrefs.SetInt(DailyModeButton.keyUnlocked, 1);
            PlayerPrefs.Save();
            return play.Start();
        }

        /// <summary>Opens the intro, starts the daily game and waits for the begin message to leave.</summary>
        static string StartDaily(Play play)
        {
            string intro = play.Run("click DailyModeButton.ButtonDailyMode", "show");
            Assert.Contains("TextRule: Clear all the ice within 90 seconds", intro);
            float settle = Session.SettleSeconds;
            // A shorter settle time lets the shows between the waits catch the begin messages
            // before they leave; the static value is put back in finally.
            Session.SettleSeconds = 0.5f;
            try
            {
                return intro + play.Run("click CanvasGameOverDailyModeIntro.ButtonOK", "show", "wait 1.5", "show", "wait 2");
            }
            finally
            {
                Session.SettleSeconds = settle;
            }
        }

        static int Ice(string shown)
        {
            // Starts at the column header after the last "board 10x10" print, so with two boards
            // in the text only the newest is counted, and stops at "tray:" so tray blocks are not
            // counted.
            string board = shown.Substring(shown.IndexOf("0123456789", shown.LastIndexOf("board 10x10")));
            return board.Substring(0, board.IndexOf("tray:")).Count(c => c == '*');
        }

        [Theory]
        [InlineData("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", true)]
        [InlineData("click CanvasMainMenu.ButtonPlayDoubleCross", "click CanvasTutorial.HidePanelMain", false)]
        public void LockedUntilARunReaches1100(string open, string pick, bool unlocks)
        {
            using (Play play = Play.AtMainMenu())
            {
                Assert.Contains("Text: Play a game to unlock the daily challenge", play.Run("click DailyModeButton.ButtonDailyMode", "show"));
                play.Run(open, pick);
                // Set one point short, so a single placed block crosses 1100; the pattern accepts
                // any score from 1100 to 1199.
                GameController.instance.pointsScored = 1099;
                string placed = play.Run("drag 1 0 0", "show");
                Assert.Matches("TextPointsScored: 11[0-9][0-9]", placed);
                Assert.Equal(unlocks, placed.Contains("Text: Daily challenge unlocked!"));
                Assert.Equal(unlocks, PlayerPrefs.HasKey(DailyModeButton.keyUnlocked));
            }
        }

        [Fact]
        public void TimeUpLosesAndLocksTheModeTillMidnight()
        {
            using (Play play = Unlocked())
            {
                string start = StartDaily(play);
                Assert.Contains("Text: Clear all the ice before the time runs out!", start);
                Assert.Contains("Text: GO!", start);
                Assert.Contains("TextModeName: DAILY MODE", start);
                // The daily board starts with 17 ice cells.
                Assert.Equal(17, Ice(start));
                // Starting the game stores the next midnight, written with DateTime.ToBinary, as
                // the time the mode opens again.
                Assert.Equal(DateTime.Today.AddDays(1), DateTime.FromBinary(long.Parse(PlayerPrefs.GetString(DailyModeButton.keyTime))));
                // Shortly after the start the timer reads 01:2x of the 90-second limit.
                Assert.Contains("TextTime: 01:2", play.Run("show"));
                // 93 seconds runs past the limit, so the daily game-over popup shows TIME UP.
                string lost = play.Run("wait 93", "show");
                Assert.Contains("CanvasGameOverDailyMode FW(Clone)", lost);
                Assert.Contains("TextMessage: TIME UP!", lost);
                string menu = play.Run("click CanvasGameOverDailyMode.ButtonOK", "show", "click DailyModeButton.ButtonDailyMode");
                Assert.Contains("scene: MainMenuScene", menu);
                // Back on the menu the button shows an hh:mm:ss countdown and cannot be tapped.
                Assert.Matches(@"TextDailyCountDown: \d\d:\d\d:\d\d", menu);
                Assert.Contains("ButtonDailyMode is not interactable", menu);
            }
        }

        [Fact]
        public void NoMovesDeclinedLoses()
        {
            using (Play play = Unlocked())
            {
                StartDaily(play);
                // Called directly to reach the no-moves offer without playing into a dead end;
                // declining it ends the daily game.
                GameController.instance.NoMovesAndAskToContinue();
                string lost = play.Run("wait 2", "click CanvasGameOverContinue.ButtonNo", "wait 2", "show");
                Assert.Contains("TextMessage: NO MORE MOVES!", lost);
                Assert.Contains("scene: MainMenuScene", play.Run("click CanvasGameOverDailyMode.ButtonOK", "show"));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClearingAllIceWinsHats(bool x2)
        {
            using (Play play = Unlocked())
            {
                StartDaily(play);
                int hats = GameData.GetSharedGamedata().numMagicHat;
                // The board is emptied as a restart empties it, so that the next block clears the last ice.
                GameController.instance.boardMono.Reset();
                string won = play.Run("drag 1 0 0", "show", "wait 2", "show");
                // Checks that no classic progress is saved after the daily win.
                Assert.Null(ProgressData.GetSharedProgressData().progressClassic);
                Assert.Contains("Text: ALL ICE CLEARED!", won);
                Assert.Contains("TextMessage: Pick a gift", won);
                string reward = play.Run("click CanvasGameOverWonDailyMode.ButtonClickReward 1", "click CanvasGameOverWonDailyMode.ButtonClickReward 2", "wait 1", "show");
                // Picking a gift removes the gift buttons from the latest button list.
                Assert.DoesNotContain("ButtonGift", reward.Substring(reward.LastIndexOf("buttons:")));
                // Reads the picked hat count n from the "TextNumHat: +n" label.
                int n = int.Parse(System.Text.RegularExpressions.Regex.Match(reward, @"TextNumHat: \+(\d+)").Groups[1].Value);
                // Claiming x2 needs the extra confirm; with hats 3 and n 2 the menu shows 7 after
                // x2 and 5 after a plain OK.
                string claim = x2 ? play.Run("click CanvasGameOverWonDailyMode.ButtonClaimX2", "click CanvasPopupConfirm.ButtonConfirmOnClicked", "wait 3", "show")
                    : play.Run("click CanvasGameOverWonDailyMode.ButtonOK", "wait 3", "show");
                Assert.Contains("scene: MainMenuScene", claim);
                Assert.Contains("TextNumHat: " + (hats + n * (x2 ? 2 : 1)), claim);
            }
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(-1, true)]
        [InlineData(30, true)]
        [InlineData(null, true)]
        public void MenuCountsDownTillTheStoredTime(int? hoursAhead, bool playable)
        {
            using (Play play = Play.AtMainMenu())
            {
                PlayerPrefs.SetInt(DailyModeButton.keyUnlocked, 1);
                if (hoursAhead != null)
                {
                    PlayerPrefs.SetString(DailyModeButton.keyTime, DateTime.Now.AddHours(hoursAhead.Value).ToBinary().ToString());
                }
                PlayerPrefs.Save();
                string menu = play.Start().Run("show", "click DailyModeButton.ButtonDailyMode", "show");
                Assert.Equal(!playable, menu.Contains("TextDailyCountDown: 02:59:"));
                Assert.Equal(playable, menu.Contains("CanvasGameOverDailyModeIntro FW(Clone)"));
            }
        }
    }
}
