using System;
using UnityEngine;
using Xunit;

public class NewGameTests
{
    // New Game opens a home scene; the settings' lobby exit saves and returns to the title, whose Continue loads
    // the same scene, game time and attributes back (MainGame's inverted, tagged save).
    [Fact]
    public void ExitSavesAndContinueRestores()
    {
        using (new MainScene())
        {
            MainScene.click("uiNewGameBtn");
            StandIn.frames(3);
            StandIn.pressKey(KeyCode.F2);
            StandIn.frames(2);
            GameWorldManager w = GameWorldManager.instance;
            Func<int> now = () => ((w.gameTime.day * 24 + w.gameTime.hour) * 60 + w.gameTime.minute) * 60 + w.gameTime.second;
            int scene = w.sceneManager.currentScene.sceneID, time = now();
            double constitution = w.player.info.Constitution.value;
            Assert.InRange(scene, 1001, 1006);

            StandIn.pressKey(KeyCode.Escape);
            StandIn.frame();
            MainScene.click("LobbyBtn");
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
            MainScene.click("uiOldGameBtn");
            StandIn.frames(3);

            Assert.True(MainGame.instance.isLoadSaveData);
            Assert.Equal(scene, w.sceneManager.currentScene.sceneID);
            Assert.InRange(now() - time, 0, 10);
            Assert.Equal(constitution, w.player.info.Constitution.value);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
