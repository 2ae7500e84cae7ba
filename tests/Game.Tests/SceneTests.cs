using System.Linq;
using UnityEngine;
using Xunit;

public class SceneTests
{
    // A new game moved to the shop scene 1201, whose upper floor (a road at y=2) is joined to the ground road by a
    // stair, with a door on the upper road between the stair and a cabinet up there.
    static GameScene shop()
    {
        MainScene.newGame();
        MainScene.command("scene 1201", 300);
        return GameWorldManager.instance.sceneManager.currentScene;
    }

    // The door comes open from the scene data (its tag); a tap on the cabinet walks the player up the stair through
    // it. Closed, the walk graph has no way past it and the tap is refused; key 1 (not 2) opens it again.
    [Fact]
    public void PlayerWalksUpTheStairThroughTheDoorOnlyWhileItIsOpen()
    {
        using (new MainScene())
        {
            GameScene scene = shop();
            Door door = scene.doors.Single();
            Goods cabinet = scene.findGoods(0, 2);
            Player player = GameWorldManager.instance.player;
            float ground = player.transform.position.y;
            Assert.False(door.isClosed);

            door.close();
            MainScene.tap(cabinet, 300);
            Assert.Equal(ground, player.transform.position.y);
            Assert.Null(player.currentEnterGoods);

            Assert.False(door.open(2));
            Assert.True(door.open(1));
            MainScene.tap(cabinet, 400);
            Assert.Equal(cabinet, player.currentEnterGoods);
            Assert.Equal(ground + 4, player.transform.position.y, 3);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Scene 1201's main light (group 0) is switched on at 18:00 and off at 06:00 by game time, with the switch's
    // clip; while on it fills what the world light lacks; the music is the night clip from 19:00 to 07:00, else the day
    // clip (after a fade); save/Continue keeps the light on (and rebuilds the door open from its tag).
    [Fact]
    public void LightsFollowGameTimeAndSave()
    {
        using (new MainScene())
        {
            LightManager lights = shop().lightManager;
            AudioSource music = MainGame.instance.GetComponent<AudioPlayer>().audioSource;
            Assert.Equal(0f, lights.currentMainLightValue);
            Assert.Equal("BgmNight", music.clip.name);
            MainScene.command("hour 18", 30);
            Assert.Equal(0.7f - GameWorldManager.instance.worldLightValue, lights.currentMainLightValue, 3);
            Assert.Equal("LightSwitch", GameWorldManager.instance.transform.Find("MainLightAudioPlayer").GetComponent<AudioPlayer>().audioSource.clip.name);
            Assert.Equal("BgmDay", music.clip.name);
            MainScene.command("hour 22", 30);
            Assert.Equal(0.7f, lights.currentMainLightValue, 3);
            Assert.Equal("BgmNight", music.clip.name);

            StandIn.pressKey(KeyCode.Escape);
            StandIn.frame();
            MainScene.click("LobbyBtn");
            MainScene.click("uiOldGameBtn", 3);
            GameScene scene = GameWorldManager.instance.sceneManager.currentScene;
            lights = scene.lightManager;
            Assert.Equal(1201, scene.sceneID);
            Assert.False(scene.doors.Single().isClosed);
            Assert.Equal(0.7f, lights.currentMainLightValue, 3);

            MainScene.command("hour 5", 2);
            MainScene.command("hour 7", 2);
            Assert.Equal(0f, lights.currentMainLightValue);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
