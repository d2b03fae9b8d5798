/*
 * Drives tutorials through Play command scripts and PlayerPrefs flags: reopening the basic
 * tutorial from the menu and walking its steps, showing each mode's tutorial popup on that mode's
 * first game only, and confirming Classic records no tutorial flag.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        [Fact]
        public void MainMenuReopensTheTutorialWhichLeadsThroughModeSelectBackToTheMenu()
        {
            using (Play p = Play.AtMainMenu())
            {
                // Clearing the flag first lets the later assertion prove that opening the tutorial
                // sets it to 1.
                PlayerPrefs.SetInt("ShowTutorial1False", 0);
                string first = p.Run("click CanvasMainMenu.ButtonShowTutorial", "show");
                Assert.Contains("Drag the block to fill the row.", first);
                Assert.Contains("tutorial blocks:\n  1:\n     #####\n", first);
                Assert.Equal(1, PlayerPrefs.GetInt("ShowTutorial1False"));
                // A drop that misses the row leaves the step as it was.
                string missed = p.Run("drag 1 0 0", "show");
                Assert.Contains("Drag the block to fill the row.", missed);
                // The slice between the board and blocks headings is the board dump, so no # there
                // means the missed drop placed nothing.
                Assert.DoesNotContain("#", missed.Substring(missed.IndexOf("tutorial board"), missed.IndexOf("tutorial blocks") - missed.IndexOf("tutorial board")));
                Assert.Contains("Now fill the column.", p.Run("drag 1 0 2", "show"));
                // These two drags finish the tutorial, which then shows mode selection inside the
                // tutorial scene instead of returning to the menu.
                string end = p.Run("drag 1 2 0", "drag 2 2 3", "show");
                Assert.Contains("scene: TutorialScene", end);
                Assert.Contains("CanvasSelectModeSquareFW(Clone)", end);
                Assert.Contains("scene: MainMenuScene", p.Run("click CanvasSelectMode.HidePanelMain", "show"));
            }
        }

        [Theory]
        [InlineData("CanvasMainMenu.ButtonPlay false", "CanvasSelectMode.ButtonRotateMode", "CanvasTutorial(Clone)", "Tap a block to rotate it.")]
        [InlineData("CanvasMainMenu.ButtonPlayHex", "CanvasSelectMode.ButtonHardMode", "CanvasTutorial(Clone)", "Only two blocks are dealt at a time.")]
        [InlineData("CanvasMainMenu.ButtonPlayDoubleCross", null, "CanvasTutorialDoubleCross(Clone)", "Cross out rows and columns")]
        public void ModeTutorialShowsOnTheModesFirstGameOnly(string play, string mode, string popup, string message)
        {
            using (Play p = Play.AtMainMenu())
            {
                // Double Cross starts without a mode choice, so its data row passes null and the
                // script skips the mode click.
                string[] open = mode == null ? new[] { "click " + play, "show" } : new[] { "click " + play, "click " + mode, "show" };
                string first = p.Run(open);
                Assert.Contains(popup, first);
                Assert.Contains(message, first);
                p.Run("click CanvasTutorial.HidePanelMain");
                Assert.DoesNotContain(popup, p.Run("show"));
                // Pausing goes through the hex controller when the shared game data marks a hex
                // board, then returning home lets the same opening script run again.
                p.Run("click " + (GameData.GetSharedGamedata().isHex ? "GameControllerHex" : "GameController") + ".PauseGame", "click CanvasPause.BackToHome");
                string again = p.Run(open);
                Assert.Contains("scene: GameScene", again);
                Assert.DoesNotContain(popup, again);
            }
        }

        [Fact]
        public void ClassicHasNoModeTutorial()
        {
            using (Play p = Play.AtMainMenu())
            {
                string shown = p.Run("click CanvasMainMenu.ButtonPlay false", "click CanvasSelectMode.ButtonClassic", "show");
                Assert.Contains("CLASSIC MODE", shown);
                Assert.DoesNotContain("CanvasTutorial", shown);
                // The flag key embeds the mode's integer value, and 0 means no tutorial was
                // recorded as shown for Classic.
                Assert.Equal(0, PlayerPrefs.GetInt("ShowTutorial" + (int)GameController.GameMode.Classic + "False"));
            }
        }
    }
}
