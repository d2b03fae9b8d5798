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
                play.Run("drag 1 0 2", "drag 1 2 0", "drag 2 2 3", "quit");
                play.Start();
                Assert.Contains("scene: MainMenuScene", play.Run("show"));
            }
        }
    }
}
