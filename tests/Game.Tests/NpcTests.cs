using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NpcTests
{
    // NpcAi: NPC 1 is away (scene 1001, no action) until 08:00, then comes into the shop scene 1201 by its gateway,
    // walks to the trash bin, rummages in it (act 6, class 6) and says one of its SayWord lines on arrival.
    [Fact]
    public void NpcComesAtItsHourWalksToItsGoodsAndSpeaks()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("scene 1201", 10);
            GameWorldManager world = GameWorldManager.instance;
            Npc npc = world.characterManager.findNpc(1);
            Assert.True(world.gameTime.hour < 8);
            Assert.False(npc.gameObject.activeSelf);

            Func<Func<bool>, bool> until = done => { for (int i = 0; i < 6000 && !done(); i++) StandIn.frames(1); return done(); };
            Assert.True(until(() => npc.gameObject.activeSelf));
            Assert.Equal(8, world.gameTime.hour);
            Assert.Equal(world.sceneManager.currentScene.gateway.transform.position.x, npc.transform.position.x, 0.5);

            Assert.True(until(() => npc.actController.currentAct != null));
            Goods bin = (Goods)npc.actController.currentAct.managerPart;
            Assert.Equal("TrashBin", bin.name);
            Assert.Equal("翻垃圾桶", npc.actController.currentAct.data.Name);
            Assert.Equal(bin.transform.position.x, npc.transform.position.x, 0.5);
            Assert.True(npc.uiSpeakFrame.gameObject.activeSelf);
            Assert.Contains(npc.uiSpeakText.text, new[] { "看看今天有什么好东西", "垃圾桶里说不定有宝贝" });
            Assert.Empty(StandIn.exceptions);
        }
    }
}
