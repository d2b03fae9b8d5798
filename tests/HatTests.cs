/*
 * Covers the magic hat on the square and the hex board: dropping a block into the hat costs one
 * hat and leaves a one-cell block in the slot, and with no hats the drop opens the hat shop
 * instead. It also covers hats earned per thousand points, the hint hand, the hat tutorial, the
 * count kept across scenes and starts, and the purchases. The helpers choose between
 * GameController and GameControllerHex from the hex flag, because the two boards keep separate
 * instances and static states while the tests expect the same behaviour from both. Hats can also
 * be set, so tests can start from zero hats.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HatTests
    {
        /// <summary>A classic game on the square or the hex board (its first-game mode tutorial closed).</summary>
        static Play InGame(bool hex)
        {
            Play play = Play.AtMainMenu();
            // The hex classic game opens its mode tutorial first, which is closed so the board
            // takes input.
            play.Run(hex ? "click CanvasMainMenu.ButtonPlayHex" : "click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic");
            if (hex)
            {
                play.Run("click CanvasTutorial.HidePanelMain");
            }
            return play;
        }

        static int Hats
        {
            get { return GameData.GetSharedGamedata().numMagicHat; }
            set { GameData.GetSharedGamedata().numMagicHat = value; }
        }

        static GameObject Hand(bool hex)
        {
            return hex ? GameControllerHex.instance.tutorialHand : GameController.instance.tutorialHand;
        }

        static GameController.GameState State(bool hex)
        {
            return hex ? GameControllerHex.gameState : GameController.gameState;
        }

        static void SetPoints(bool hex, int points)
        {
            if (hex)
            {
                GameControllerHex.instance.pointsScored = points;
            }
            else
            {
                GameController.instance.pointsScored = points;
            }
        }

        /// <summary>What show prints for a one-cell block in slot 1.</summary>
        static string SmallInSlot1(bool hex)
        {
            // The hex tray prints a block as offsets on one line, and the square tray prints a
            // grid under the slot label; both fragments describe a one-cell block in slot 1.
            return hex ? "  1: 0,0\n" : "  1:\n     #\n  2:";
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DroppingABlockIntoTheHatSpendsAHatForASmallBlock(bool hex)
        {
            using (Play play = InGame(hex))
            {
                // A fresh game starts with 3 hats.
                Assert.Contains("TextNumMagicHat: 3", play.Run("show"));
                // Carriage returns are removed so the multi-line square fragment matches whatever
                // line endings the output uses.
                string shown = play.Run("drag 1 hat", "show").Replace("\r", "");
                Assert.Contains("TextNumMagicHat: 2", shown);
                Assert.Contains("magic hats: 2", shown);
                Assert.Contains(SmallInSlot1(hex), shown);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WithNoHatsTheDropOpensTheHatShopAndTheBlockGoesBack(bool hex)
        {
            using (Play play = InGame(hex))
            {
                Hats = 0;
                string before = play.Run("show");
                // The tray text before the drop, to show afterwards that the block came back
                // unchanged.
                string tray = before.Substring(before.IndexOf("tray"));
                string shown = play.Run("drag 1 hat", "show");
                Assert.Contains("CanvasBuyMagicHat(Clone)", shown);
                Assert.Contains("magic hats: 0", shown);
                Assert.EndsWith(tray, shown);
                // The shop pauses the game, and going back from it sets the state to Playing
                // again; the hex state uses the same GameState enum.
                Assert.Equal(GameController.GameState.Pause, State(hex));
                play.Run("click CanvasBuyMagicHat.ButtonBack");
                Assert.DoesNotContain("CanvasBuyMagicHat", play.Run("show"));
                Assert.Equal(GameController.GameState.Playing, State(hex));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void AThousandPointsEarnsAHatThatFliesToTheHat(bool hex)
        {
            using (Play play = InGame(hex))
            {
                // One hat is spent first (3 to 2) so that the earned hat shows up as a return to
                // 3.
                play.Run("drag 2 hat");
                // At 999 the next one-cell block crosses 1000.
                SetPoints(hex, 999);
                string flying = play.Run("drag 1 0 0", "show");
                // While the popup flies the count is still 2; after it lands two seconds later the
                // label reads 3.
                Assert.Contains("PopupMagicHatAdd(Clone)", flying);
                Assert.Contains("magic hats: 2", flying);
                string landed = play.Run("wait 2", "show");
                Assert.DoesNotContain("PopupMagicHatAdd", landed);
                Assert.Contains("TextNumMagicHat: 3", landed);
                // The same thousand pays only once: the one-cell block (the hex tray moves it to slot 1) placed far away.
                string before = play.Run("show");
                // The boards differ, so the block was really placed, yet the count stays 3.
                string after = play.Run(hex ? "drag 1 0 -4" : "drag 2 9 9", "wait 2", "show");
                Assert.NotEqual(before.Split("tray")[0], after.Split("tray")[0]);
                Assert.Equal(3, Hats);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ARestoredGameOwesNoHatForTheThousandsItHadAlreadyPassed(bool hex)
        {
            using (Play play = InGame(hex))
            {
                // The score is set to 1500 and a hat spent (2 left) before quitting, so the saved
                // game is already past its first thousand.
                SetPoints(hex, 1500);
                play.Run("drag 2 hat", "quit");
                play.Start();
                play.Run(hex ? "click CanvasMainMenu.ButtonPlayHex" : "click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic");
                Assert.Contains("TextPointsScored: 1500", play.Run("show"));
                play.Run("drag 2 0 0", "wait 2");
                Assert.Contains("TextPointsScored: 1501", play.Run("show"));
                // After the restore the score goes 1500 to 1501 with the count still 2, so no hat
                // is paid again for the thousand the game had already passed.
                Assert.Equal(2, Hats);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheHatButtonShowsTheHintHandOrTheShop(bool hex)
        {
            using (Play play = InGame(hex))
            {
                // The controller class name lets the same click command reach either board's hat
                // button.
                string cls = hex ? "GameControllerHex" : "GameController";
                Assert.DoesNotContain("CanvasBuyMagicHat", play.Run("click " + cls + ".ButtonMagicHat", "show"));
                // With hats in stock the button shows the hint hand rather than the shop.
                Assert.True(Hand(hex).activeSelf);
                play.Run("drag 1 hat");
                // Using the hat hides the hint hand.
                Assert.False(Hand(hex).activeSelf);
                Hats = 0;
                // With no hats the button opens the shop instead, and the hand stays hidden.
                Assert.Contains("CanvasBuyMagicHat(Clone)", play.Run("click " + cls + ".ButtonMagicHat", "show"));
                Assert.False(Hand(hex).activeSelf);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheHatTutorialPagesThroughAndCloses(bool hex)
        {
            using (Play play = InGame(hex))
            {
                Hats = 0;
                // With no hats the drop opens the shop, and its question button opens the hat
                // tutorial.
                play.Run("drag 1 hat", "click CanvasBuyMagicHat.ButtonQuestion");
                string page1 = play.Run("show");
                Assert.Contains("TextPage: 1/2", page1);
                Assert.Contains("TextNumHat: x0", page1);
                Assert.Contains("TextContent1:", page1);
                string page2 = play.Run("click CanvasMagicHatTutorial.ButtonNextPage", "show");
                Assert.Contains("TextPage: 2/2", page2);
                Assert.DoesNotContain("TextContent1:", page2);
                Assert.Contains("TextContent2:", page2);
                // Next on the last page closes the tutorial and leaves the shop open.
                string closed = play.Run("click CanvasMagicHatTutorial.ButtonNextPage", "show");
                Assert.DoesNotContain("CanvasMagicHatTutorial", closed);
                Assert.Contains("CanvasBuyMagicHat(Clone)", closed);
            }
        }

        [Fact]
        public void TheHatCountFollowsFromTheGameToTheMenuAndTheNextStart()
        {
            using (Play play = InGame(false))
            {
                // Two hats used (3 to 1), then home: the menu label and a fresh start both show 1.
                play.Run("drag 1 hat", "drag 2 hat", "click GameController.PauseGame", "click CanvasPause.BackToHome");
                string menu = play.Run("show");
                Assert.Contains("scene: MainMenuScene", menu);
                Assert.Contains("TextNumHat: 1", menu);
                play.Run("quit");
                play.Start();
                Assert.Contains("TextNumHat: 1", play.Run("show"));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BuyingHatsIsDeclinedUnlessTheStorePays(bool hex)
        {
            using (Play play = InGame(hex))
            {
                Hats = 0;
                play.Run("drag 1 hat");
                // While the store does not pay the purchase is declined and the count stays 0.
                string declined = play.Run("click CanvasBuyMagicHat.ButtonBuyMagicHat", "show");
                Assert.Contains("[iap] declined", declined);
                Assert.Contains("magic hats: 0", declined);
                UnityEngine.Purchasing.StoreStandIn.Paying = true;
                string paid = play.Run("click CanvasBuyMagicHat.ButtonBuyMagicHat", "show");
                Assert.DoesNotContain("declined", paid);
                Assert.Contains("TextNumMagicHat: 3", paid);
                // The paid purchase takes the count from 0 to 3.
                Assert.Equal(3, Hats);
            }
        }

        [Fact]
        public void APaidPurchaseOnTheMenuUpdatesTheTaggedHatLabel()
        {
            using (Play play = Play.AtMainMenu())
            {
                UnityEngine.Purchasing.StoreStandIn.Paying = true;
                // Called directly on the menu: the label goes from the starting 3 to 6 within a
                // second.
                GlobalServices.shareInstance.inAppPurchaser.Buy3MagicHats();
                Assert.Contains("TextNumHat: 6", play.Run("wait 1", "show"));
            }
        }

        [Theory]
        [InlineData(true, "[iap] declined")]
        [InlineData(false, "All ads removed!")]
        public void TheHatShopsNoAdsButtonBuysOnlyWhileAdsAreOn(bool adsOn, string expected)
        {
            using (Play play = InGame(false))
            {
                // With ads on the button starts a purchase that the store declines; with ads off
                // it shows "All ads removed!" and starts no purchase.
                GameData.GetSharedGamedata().isAdmobEnable = adsOn;
                Hats = 0;
                play.Run("drag 1 hat");
                string shown = play.Run("click CanvasBuyMagicHat.ButtonNoAds", "show");
                Assert.Contains(expected, shown);
                Assert.Equal(adsOn, shown.Contains("[iap] purchase"));
            }
        }

        [Fact]
        public void AClaimedRewardPopupCloses()
        {
            using (Play play = Play.AtMainMenu())
            {
                // After claiming the free gift and pressing OK, the reward popup is gone within a
                // second.
                play.Run("wait 4", "click ButtonGift.ReceiveGift", "click CanvasAddMagicHat.ButtonOK", "wait 1");
                Assert.DoesNotContain("CanvasAddMagicHat", play.Run("show"));
            }
        }
    }
}
