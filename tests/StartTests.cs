/*
 * Checks launch behaviour through a scripted Play session: the first start opens the tutorial,
 * finishing it leads the next start to the main menu, and the player log holds one start's lines.
 */
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartOpensTheTutorialAndTheNextTheMainMenu()
        {
            using (Play play = new Play().Start())
            {
                Assert.Contains("scene: TutorialScene", play.Run("show"));
                // The three drags complete the tutorial and quit ends the run, so the Start that
                // follows lands on the menu.
                play.Run("drag 1 0 2", "drag 1 2 0", "drag 2 2 3", "quit");
                play.Start();
                Assert.Contains("scene: MainMenuScene", play.Run("show"));
            }
        }

        [Fact]
        public void EachStartWritesItsLogToPlayerLog()
        {
            // Play.AtMainMenu starts twice; the file holds the second start's lines only.
            using (Play play = Play.AtMainMenu())
            {
                string log = System.IO.File.ReadAllText(System.IO.Path.Combine(play.DataDir, "Player.log"));
                Assert.Contains("[analytics] screen Home", log);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(log, @"\[gpg\] activated"));
            }
        }
    }
}
