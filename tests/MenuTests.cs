/*
 * Drives the main menu end to end through a Play session. Every test starts at the main menu,
 * feeds Run a sequence of click, drag, back, answer, wait, quit and show commands, and checks the
 * text Run returns or the game's static state afterwards. Some tests call Start again on the same
 * session after a quit, to check what a restart keeps: sound flags, skin index and settings. The
 * rate-prompt tests seed PlayerPrefs and the remote rate percentage before acting. They clear
 * GlobalServices.didShowRateUs to stand for a new run.
 */
using TheNextFlow.UnityPlugins;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Theory]
        [InlineData("CanvasMainMenu.ButtonPlay false", "CanvasSelectMode.ButtonHardMode", "scene: GameScene", "HARD MODE", "board 10x10")]
        [InlineData("CanvasMainMenu.ButtonPlayDoubleCross", "", "scene: GameScene", "DOUBLE CROSS MODE", "board 7x7")]
        public void PlayButtonsOpenTheModeInItsScene(string play, string mode, string scene, string modeName, string board)
        {
            // The using block disposes the session when the test ends, even when an assertion
            // throws.
            using (Play p = Play.AtMainMenu())
            {
                string shown = p.Run("click " + play, "show");
                if (mode != "")
                {
                    Assert.Contains("CanvasSelectMode", shown);
                    shown = p.Run("click " + mode, "show");
                }
                Assert.Contains(scene, shown);
                Assert.Contains("TextModeName: " + modeName, shown);
                Assert.Contains(board, shown);
            }
        }

        [Fact]
        public void ModeCardsShowTheBestAndTheSavedScoreAndContinueTheGame()
        {
            using (Play p = Play.AtMainMenu())
            {
                // Plays one Hard game: dismiss the tutorial, then drag tray slot 1 to column 0,
                // row 0 so that some points are scored.
                p.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonHardMode", "click CanvasTutorial.HidePanelMain", "drag 1 0 0");
                // The score is read straight from the controller so the card texts can be matched
                // against the exact number.
                int points = GameController.instance.pointsScored;
                Assert.True(points > 0);
                // Pausing and going home, then reopening the picker, prints the mode cards with
                // the saved game's score and the best score.
                string cards = p.Run("click GameController.PauseGame", "click CanvasPause.BackToHome", "click CanvasMainMenu.ButtonPlay false", "show");
                Assert.Contains("TextScore Hard: Score: " + points, cards);
                Assert.Contains("TextHighscore Hard: " + points, cards);
                // Only the mode played in this session has a saved-score card.
                Assert.DoesNotContain("TextScore Classic", cards);
                // Choosing Hard again continues the saved game, so the points shown match the ones
                // read before.
                Assert.Contains("TextPointsScored: " + points, p.Run("click CanvasSelectMode.ButtonHardMode", "show"));
            }
        }

        [Fact]
        public void SettingsAreKeptAfterARestart()
        {
            using (Play p = Play.AtMainMenu())
            {
                // All three settings start on, and one click on each toggle turns it off.
                Assert.Contains("sound: on\nmusic: on\nvibration: on", p.Run("click CanvasMainMenu.ButtonMoreSettings", "show"));
                Assert.Contains("sound: off\nmusic: off\nvibration: off", p.Run("click SoundMusicToogle.ToogleSound", "click SoundMusicToogle.ToogleMusic", "click ButtonVibration.OnClick", "show"));
                // Closing the popup and picking skin 2 before the quit puts both kinds of choice
                // through the restart.
                p.Run(
                    "click CanvasMainMenuPopUp.ButtonClose", "click CanvasMainMenu.ButtonSettings", "click CanvasSelectSkin.ButtonSelect 2",
                    "click CanvasSelectSkin.ButtonBack", "quit");
                p.Start();
                GameData data = GameData.GetSharedGamedata();
                Assert.True(data.isSoundOff && data.isMusicOff && data.isVibrationOff);
                // The saved flags must also disable both audio sources at startup, not only be set
                // in the data.
                Assert.False(AudioManager.AudioSource().enabled);
                Assert.False(AudioManager.AudioSourceBackground().enabled);
                Assert.Equal(2, PlayerPrefs.GetInt("key_skin_index"));
                // Toggling sound back on after the restart re-enables its source at once.
                p.Run("click CanvasMainMenu.ButtonMoreSettings", "click SoundMusicToogle.ToogleSound");
                Assert.False(GameData.GetSharedGamedata().isSoundOff);
                Assert.True(AudioManager.AudioSource().enabled);
            }
        }

        [Fact]
        public void BackKeyAsksToQuitThroughTheNativeDialog()
        {
            using (Play p = Play.AtMainMenu())
            {
                Assert.Contains("Are you sure you want to exit? [Yes] [No]", p.Run("back", "show"));
                // Answering no keeps the app running and leaves it on the main menu.
                p.Run("answer no");
                Assert.False(p.Session.Quit);
                Assert.Contains("scene: MainMenuScene", p.Run("show"));
                p.Run("back", "answer yes");
                Assert.True(p.Session.Quit);
            }
        }

        [Fact]
        public void RatePromptComesAfterFiveGamesOnceARun()
        {
            using (Play p = Play.AtMainMenu())
            {
                // The game count starts at 3 so that the Classic game makes it 4, with no prompt,
                // and the Double Cross game makes it 5, which is asserted along with a pending
                // native popup.
                FirebaseRemoteConfig.ratePercent = 101;
                PlayerPrefs.SetInt(GlobalServices.KEY_NUM_GAMES, 3);
                Assert.DoesNotContain("rate it", p.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic"));
                p.Run("click GameController.PauseGame", "click CanvasPause.BackToHome", "click CanvasMainMenu.ButtonPlayDoubleCross");
                Assert.Equal(5, GlobalServices.GetNumGames());
                Assert.NotNull(MobileNativePopups.Pending);
                // Yes opens a market link and stores KEY_DID_RATE_US as 1. After that the prompt
                // is refused even once the once-a-run flag is cleared.
                string rated = p.Run("answer yes");
                Assert.Contains("opened: market://details?id=", rated);
                Assert.Equal(1, PlayerPrefs.GetInt(GlobalServices.KEY_DID_RATE_US));
                GlobalServices.didShowRateUs = false;
                Assert.False(GlobalServices.shareInstance.ShowRateUs());
            }
        }

        [Fact]
        public void RateLaterLeavesItToTheNextRun()
        {
            using (Play p = Play.AtMainMenu())
            {
                FirebaseRemoteConfig.ratePercent = 101;
                PlayerPrefs.SetInt(GlobalServices.KEY_NUM_GAMES, 5);
                // With five games recorded the prompt is due. Answering no leaves DidRate false.
                Assert.True(GlobalServices.shareInstance.ShowRateUs());
                p.Run("answer no");
                Assert.False(GlobalServices.DidRate());
                // A second call in the same run returns false because the prompt was already
                // shown. Clearing didShowRateUs, as a new run would, makes it return true again.
                Assert.False(GlobalServices.shareInstance.ShowRateUs());
                GlobalServices.didShowRateUs = false;
                Assert.True(GlobalServices.shareInstance.ShowRateUs());
            }
        }

        [Fact]
        public void ShopButtonsOpenTheShopAndItsSubscriptionPage()
        {
            using (Play p = Play.AtMainMenu())
            {
                // The "(Clone)" suffix is Unity's name for instantiated copies. The pages close in
                // the reverse order they were opened.
                Assert.Contains("CanvasShop FW(Clone)", p.Run("click CanvasMainMenu.ButtonShop", "show"));
                Assert.Contains("CanvasShopSubscription(Clone)", p.Run("click CanvasShop.ButtonSubcriptionDetails", "show"));
                Assert.DoesNotContain("CanvasShopSubscription(Clone)", p.Run("click CanvasShopSubscription.HidePanelMain", "show"));
                Assert.DoesNotContain("CanvasShop FW(Clone)", p.Run("click CanvasShop.HidePanelMain", "show"));
            }
        }

        [Fact]
        public void QuittingFromTheExitDialogSavesTheSettings()
        {
            using (Play p = Play.AtMainMenu())
            {
                // The app is quit through the back-key dialog rather than a quit command, so the
                // sound setting must be saved on that path too.
                p.Run("click CanvasMainMenu.ButtonMoreSettings", "click SoundMusicToogle.ToogleSound", "click CanvasMainMenuPopUp.ButtonClose", "back", "answer yes");
                p.Start();
                Assert.True(GameData.GetSharedGamedata().isSoundOff);
            }
        }

        [Fact]
        public void TheSquarePickerHasATimeModeButton()
        {
            using (Play p = Play.AtMainMenu())
            {
                // show prints the time-mode button together with the click command it fires.
                Assert.Contains("ButtonModeTime: click CanvasSelectMode.ButtonTimeMode", p.Run("click CanvasMainMenu.ButtonPlay false", "show"));
            }
        }

        [Fact]
        public void TheGiftBoxWobbles()
        {
            using (Play p = Play.AtMainMenu())
            {
                Transform gift = GameObject.Find("ButtonGift").transform;
                float most = 0;
                // Samples the gift's z rotation every 0.1 seconds for six seconds. Taking the
                // smaller of angle and 360 minus angle turns a tilt of 352 degrees into 8, so
                // swings either way count.
                for (int i = 0; i < 60; i++)
                {
                    p.Run("wait 0.1");
                    most = Mathf.Max(most, Mathf.Min(gift.eulerAngles.z, 360 - gift.eulerAngles.z));
                }
                // The peak tilt must reach 5 degrees and stay within 10, with a small margin for
                // float error.
                Assert.InRange(most, 5f, 10.01f);
            }
        }
    }
}
