using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class StartupTests
{
    // The host's main scene boots MainGame to the title: New Game and Community, no Continue without a save;
    // Community opens the community screen.
    [Fact]
    public void MainSceneBootsToTitleAndOpensCommunity()
    {
        using (new MainScene())
        {
            Assert.Empty(StandIn.exceptions);
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
            Assert.True(PointerInput.isClickable(StandIn.findActive("uiNewGameBtn")));
            Assert.Null(StandIn.findActive("uiOldGameBtn"));
            Assert.True(PointerInput.click(StandIn.findActive("uiCommunityBtn")));
            Assert.True(PointerInput.isClickable(StandIn.findActive("uiDefaultFrame/LoginBtn")));
        }
    }

    // Idle at the title, the startup show starts after its wait, and when its play time is over it closes and
    // the wait starts again.
    [Fact]
    public void StartupShowCloses()
    {
        using (new MainScene())
        {
            var stage = (GameStartupStage)MainGame.instance.currentStage;
            StandIn.frames((int)((stage.gameStartShowWaitTime + 1f) / Time.deltaTime));
            Assert.Single(Object.FindObjectsOfType<GameStartupShow>());
            StandIn.frames((int)(stage.gameStartShowPlayTime / Time.deltaTime));
            Assert.Empty(Object.FindObjectsOfType<GameStartupShow>());
            Assert.Empty(StandIn.exceptions);
        }
    }
}
