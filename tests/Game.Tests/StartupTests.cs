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
}
