using System;
using System.IO;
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
        string dir = Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid().ToString("N"));
        try
        {
            StandIn.reset();
            Application.persistentDataPath = dir;
            StandIn.loadPlaceholder(File.ReadAllText(Path.Combine(StandIn.projectRoot, "host", "MainScene.txt")));
            StandIn.frame();
            Assert.Empty(StandIn.exceptions);
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
            Assert.True(PointerInput.isClickable(StandIn.findActive("uiNewGameBtn")));
            Assert.Null(StandIn.findActive("uiOldGameBtn"));
            Assert.True(PointerInput.click(StandIn.findActive("uiCommunityBtn")));
            Assert.True(PointerInput.isClickable(StandIn.findActive("uiDefaultFrame/LoginBtn")));
        }
        finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
    }
}
