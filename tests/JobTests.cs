using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void MainMenuStartLoadsTheFirstLevelAndExitQuits()
    {
        Start(Scenes.MainMenu);
        Play("click StartButton", "wait 0.1");
        Assert.StartsWith("scene Level1,", Screen);

        Start(Scenes.MainMenu);
        Play("click ExitButton");
        Assert.True(Game.HasQuit);
    }
}
