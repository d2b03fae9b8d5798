/*
 * Drives the game through the Play object's text commands ("click", "wait", "show", "pause",
 * "resume", "quit") and asserts on the text each Run returns and on shared game state. The tests
 * cover the free gift, rewarded videos, interstitials, the temporary ad removal earned by watching
 * videos, the paid ad removal and subscriptions. Menu reaches the main menu and waits, and InGame
 * builds on Menu to open a classic game, so every test starts from one of these two points.
 * Several tests set static FirebaseRemoteConfig or Session fields to make an outcome fixed, and
 * some put them back in finally blocks.
 */
using System;
using GoogleMobileAds.Api;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class AdsTests
    {
        /// <summary>On the main menu once the ads have started (5 s after the start).</summary>
        static Play Menu()
        {
            Play play = Play.AtMainMenu();
            play.Run("wait 4");
            return play;
        }

        static Play InGame()
        {
            Play play = Menu();
            // Opens the classic square game from the menu; the last wait gives the game scene two
            // seconds to run before the test acts.
            play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", "wait 2");
            return play;
        }

        static int Hats
        {
            // Reads the live shared count on each access, so tests take a snapshot first and
            // compare against it after a claim.
            get { return GameData.GetSharedGamedata().numMagicHat; }
        }

        [Fact]
        public void FreeGiftPaysWhenDueThenCountsDownAndOffersAVideo()
        {
            using (Play play = Menu())
            {
                int hats = Hats;
                // The first claim right after Menu pays +1 with no video, and the claim popup
                // prints the amount.
                Assert.Contains("TextNumHatReceived: +1", play.Run("click ButtonGift.ReceiveGift", "show"));
                play.Run("click CanvasAddMagicHat.ButtonOK");
                // Checked after closing the popup with OK: one hat more than the snapshot.
                Assert.Equal(hats + 1, Hats);
                // One second after the claim the countdown reads 03:59:5x, so it started from four
                // hours.
                Assert.Contains("TextGiftCountdown: 03:59:5", play.Run("wait 1", "show"));

                // Pinning both bounds to 2 makes the video reward fixed, so +2 can be asserted
                // below.
                FirebaseRemoteConfig.magicHatMinReward = FirebaseRemoteConfig.magicHatMaxReward = 2;
                // A tap while the countdown runs shows a rewarded video instead, and pays the
                // configured reward.
                string shown = play.Run("click ButtonGift.ReceiveGift", "show");
                Assert.Contains("[ads] rewarded video shown", shown);
                Assert.Contains("TextNumHatReceived: +2", shown);
                play.Run("click CanvasAddMagicHat.ButtonOK");
                // Three in all: 1 from the free gift plus 2 from the video.
                Assert.Equal(hats + 3, Hats);

                // A second tap at once, before the countdown ticks, is no free gift.
                string next = PlayerPrefs.GetString(ButtonGift.keyTime);
                // SettleSeconds is static, so it is lowered to 0.1 for this one Run and put back
                // in finally; otherwise every later Run in the process would inherit the short
                // value.
                float settle = Session.SettleSeconds;
                Session.SettleSeconds = 0.1f;
                try
                {
                    play.Run("wait 0.5", "click ButtonGift.ReceiveGift", "click ButtonGift.ReceiveGift");
                }
                finally
                {
                    Session.SettleSeconds = settle;
                }
                // The stored next-gift time is unchanged, so neither quick tap was taken as a free
                // gift that resets the timer.
                Assert.Equal(next, PlayerPrefs.GetString(ButtonGift.keyTime));
            }
        }

        [Fact]
        public void WatchingAVideoFromTheMenuOrTheShopGivesHats()
        {
            using (Play play = Menu())
            {
                int hats = Hats;
                // Fixes the video reward at 2 hats for both the menu and the shop video.
                FirebaseRemoteConfig.magicHatMinReward = FirebaseRemoteConfig.magicHatMaxReward = 2;
                // The menu offers the video when it opens with one loaded: back from a game.
                play.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", "click GameController.PauseGame", "click CanvasPause.BackToHome");
                // ButtonWatchAds shows the rewarded video and opens the hat popup; OK then adds
                // the 2 hats checked below.
                Assert.Contains("[ads] rewarded video shown", play.Run("click CanvasMainMenu.ButtonWatchAds"));
                play.Run("click CanvasAddMagicHat.ButtonOK");
                Assert.Equal(hats + 2, Hats);

                // The shop's video button advertises the same configured reward of +2.
                Assert.Contains("TextNumHatVideo: +2", play.Run("click CanvasMainMenu.ButtonShop", "show"));
                play.Run("click ButtonWatchRewardAds.OnClick", "click CanvasAddMagicHat.ButtonOK");
                // The shop video adds another 2: hats + 4 in total.
                Assert.Equal(hats + 4, Hats);
            }
        }

        [Fact]
        public void InterstitialsShowAtPauseReplayHomeAndOnReturnToTheApp()
        {
            using (Play play = InGame())
            {
                // At 0 and 100 percent each place's outcome is fixed by the configuration: no ad
                // at pause or replay, one ad at home and on return to the app.
                FirebaseRemoteConfig.intersPausePercent = FirebaseRemoteConfig.intersReplayPercent = 0;
                FirebaseRemoteConfig.intersHomePercent = FirebaseRemoteConfig.intersSplashAdsPercent = 100;
                // Pausing and closing the pause panel, then pausing and restarting, show no
                // interstitial at 0 percent.
                Assert.DoesNotContain("interstitial shown", play.Run("click GameController.PauseGame", "click CanvasPause.HidePanelMain"));
                Assert.DoesNotContain("interstitial shown", play.Run("click GameController.PauseGame", "click CanvasPause.RestartGame"));
                // Going home from the pause panel shows one at 100 percent and lands on the main
                // menu.
                Assert.Contains("interstitial shown", play.Run("click GameController.PauseGame", "click CanvasPause.BackToHome"));
                Assert.Contains("scene: MainMenuScene", play.Run("show"));
                // Leaving the app and coming back shows the splash interstitial at 100 percent.
                Assert.Contains("interstitial shown", play.Run("pause", "resume"));
                // Exactly two: the home ad and the return ad; the pause and replay steps added
                // none.
                Assert.Equal(2, InterstitialAd.ShownCount);
            }
        }

        /// <summary>
        /// The interstitial needs both isAdmobEnable and isAdmobEnableTemp set; with either one
        /// false none shows at game over, even at 100 percent.
        /// </summary>
        [Theory]
        [InlineData(true, true, true)]
        [InlineData(false, true, false)]
        [InlineData(true, false, false)]
        public void AGameOverShowsAnInterstitialOnlyWhileAdsAreOn(bool enabled, bool enabledTemp, bool shown)
        {
            using (Play play = InGame())
            {
                FirebaseRemoteConfig.intersEndPercent = 100;
                GameData.GetSharedGamedata().isAdmobEnable = enabled;
                GameData.GetSharedGamedata().isAdmobEnableTemp = enabledTemp;
                // The game-over canvas is instantiated straight from its prefab instead of being
                // played to, and the three-second wait gives it time to show the ad.
                UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefab/CanvasGameOver"));
                play.Run("wait 3");
                Assert.Equal(shown ? 1 : 0, InterstitialAd.ShownCount);
            }
        }

        [Fact]
        public void ThreeVideosTakeTheAdsOffForAWhileUntilTheTimerEnds()
        {
            using (Play play = InGame())
            {
                // The progress starts at 0 against the default target of 3 videos.
                Assert.Contains("TextProgress: 0/3", play.Run("click ToggleTurnOffAds.OnClick", "show"));
                // Each confirm watches one video and moves the progress one step.
                Assert.Contains("TextProgress: 1/3", play.Run("click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked", "show"));
                play.Run("click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked");
                // The third video reaches the target: the banner is hidden at once.
                Assert.Contains("[ads] banner hidden", play.Run("click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked"));
                // Right after, the remaining time reads 29:5x, so the ads stay off for thirty
                // minutes.
                Assert.Contains("TextTurnOffAdsTime: 29:5", play.Run("show"));
                Assert.False(GameData.GetSharedGamedata().isAdmobEnableTemp);
                // The stored video count is reset to 0 when the break starts, so the next break
                // needs three new videos.
                Assert.Equal(0, PlayerPrefs.GetInt("current_num_videos"));

                // The end of the while, brought forward to now (game time runs faster than the clock).
                PlayerPrefs.SetString(GoogleMobileAdsDemoScript.keyAdsAppearTime, DateTime.Now.ToBinary().ToString());
                // With the end time stored as now, the banner returns within two seconds, the
                // temporary flag is set again and the timer label is gone.
                Assert.Contains("[ads] banner shown", play.Run("wait 2"));
                Assert.True(GameData.GetSharedGamedata().isAdmobEnableTemp);
                Assert.DoesNotContain("TextTurnOffAdsTime", play.Run("show"));
            }
        }

        [Fact]
        public void AVideoCountAboveALoweredTargetTakesTheAdsOff()
        {
            using (Play play = InGame())
            {
                // Two videos are watched and the popup closed, leaving a stored count of 2 against
                // the target of 3.
                play.Run("click ToggleTurnOffAds.OnClick", "click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked",
                    "click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked", "click CanvasPopupConfirmWatchAds.ButtonCloseOnClicked");
                // The target is lowered below the stored count and set back to 3 in finally, since
                // the field is static.
                FirebaseRemoteConfig.removeAdsTempNumVideos = 1;
                try
                {
                    // The progress prints 2/1: the count is not clamped to the new target.
                    Assert.Contains("TextProgress: 2/1", play.Run("click ToggleTurnOffAds.OnClick", "show"));
                    // One more video with the count already past the target takes the ads off and
                    // resets the count.
                    Assert.Contains("[ads] banner hidden", play.Run("click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked"));
                    Assert.False(GameData.GetSharedGamedata().isAdmobEnableTemp);
                    Assert.Equal(0, PlayerPrefs.GetInt("current_num_videos"));
                }
                finally
                {
                    FirebaseRemoteConfig.removeAdsTempNumVideos = 3;
                }
            }
        }

        [Fact]
        public void TheVideoCountIsKeptAcrossStartsAndTheTimerResumes()
        {
            using (Play play = InGame())
            {
                // One video, then quit; Start relaunches the app with the saved preferences.
                play.Run("click ToggleTurnOffAds.OnClick", "click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked", "quit");
                play.Start();
                // The shop reads 1/3 after the restart, so the count was saved.
                Assert.Contains("TextRemoveAdsTempProgress: 1/3", play.Run("click CanvasMainMenu.ButtonShop", "show"));
                // PanelRemoveAdsTemp.WatchAds opens the same confirm popup from the shop; two more
                // videos make three before quitting.
                play.Run("click PanelRemoveAdsTemp.WatchAds", "click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked",
                    "click CanvasPopupConfirmWatchAds.ButtonConfirmOnClicked", "quit");
                play.Start();
                // Right after relaunch the temporary flag is already off.
                Assert.False(GameData.GetSharedGamedata().isAdmobEnableTemp);
                // Four seconds into the new start the shop shows about 29 minutes left and the
                // banner stays hidden, so the timer resumed across the restart.
                Assert.Contains("TextRemoveAdsTemp: Ads will appear in 29m", play.Run("wait 4", "click CanvasMainMenu.ButtonShop", "show"));
                Assert.False(BannerView.Visible);
            }
        }

        [Fact]
        public void BuyingAdRemovalIsDeclinedUnlessTheStorePays()
        {
            using (Play play = Menu())
            {
                // While the store does not pay, the purchase is declined: no success message, ads
                // still on and the banner visible.
                string declined = play.Run("click ButtonRemoveAds.OnClick", "show");
                Assert.Contains("[iap] declined fillwooden.removead", declined);
                Assert.DoesNotContain("All ads removed!", declined);
                Assert.True(GameData.GetSharedGamedata().isAdmobEnable);
                Assert.True(BannerView.Visible);

                // From here purchases go through, as the "[iap] paid" line below shows.
                StoreStandIn.Paying = true;
                // Buys the same product through the shop's Purchaser with its product ID.
                string paid = play.Run("click CanvasMainMenu.ButtonShop", "click Purchaser.BuyProductID fillwooden.removead", "show");
                Assert.Contains("[iap] paid fillwooden.removead", paid);
                Assert.Contains("All ads removed!", paid);
                Assert.Contains("TextAdsRemoved: Ads removed", paid);
                // A paid removal clears isAdmobEnable and hides the banner.
                Assert.False(GameData.GetSharedGamedata().isAdmobEnable);
                Assert.False(BannerView.Visible);

                play.Run("answer yes", "quit");
                play.Start();
                // Splash ads are set to 100 after the restart, so six seconds and a return to the
                // app would show a banner or interstitial if the removal had not been saved.
                FirebaseRemoteConfig.intersSplashAdsPercent = 100;
                Assert.DoesNotContain("[ads] banner shown", play.Run("wait 6", "pause", "resume"));
                Assert.Equal(0, InterstitialAd.ShownCount);
            }
        }

        [Fact]
        public void ASubscriptionTakesTheAdsOffUntilItsEndDate()
        {
            using (Play play = InGame())
            {
                // Sets the two subscription product keys so SetNewSubscriptionEndDate can tell
                // them from other products.
                VersionConfig.KEY_IP_SUBS_1_MONTH = "subs.month";
                VersionConfig.KEY_IP_SUBS_1_YEAR = "subs.year";
                // The ad-removal product is no subscription, so no end date makes HasSupscription
                // true.
                SubscriptionChecker.SetNewSubscriptionEndDate("fillwooden.removead");
                Assert.False(SubscriptionChecker.HasSupscription());

                // The monthly product makes a live subscription and hides the banner.
                SubscriptionChecker.SetNewSubscriptionEndDate("subs.month");
                Assert.True(SubscriptionChecker.HasSupscription());
                Assert.False(SubscriptionChecker.IsSubscriptionExpired());
                Assert.False(BannerView.Visible);
                // Even at 100 percent a pause shows no interstitial while the subscription runs.
                FirebaseRemoteConfig.intersPausePercent = 100;
                play.Run("click GameController.PauseGame", "click CanvasPause.HidePanelMain");
                Assert.Equal(0, InterstitialAd.ShownCount);

                // A second term runs on from the first end date: 1 month + 12 months.
                SubscriptionChecker.SetNewSubscriptionEndDate("subs.year");
                // The end date is stored as UTC ticks in a string; one month plus one year is
                // about 393 to 397 days from now, inside the 390–400 window.
                DateTime end = new DateTime(long.Parse(PlayerPrefs.GetString("SubscriptionEndDate")), DateTimeKind.Utc);
                Assert.InRange((end - DateTime.UtcNow).TotalDays, 390, 400);

                // Lapsed: the next return to the app brings the ads back.
                PlayerPrefs.SetString("SubscriptionEndDate", DateTime.UtcNow.AddSeconds(-1).Ticks.ToString());
                // With the end date one second in the past, a return to the app brings the banner
                // back and HasSupscription turns false.
                Assert.Contains("[ads] banner shown", play.Run("pause", "resume"));
                Assert.False(SubscriptionChecker.HasSupscription());
            }
        }
    }
}
