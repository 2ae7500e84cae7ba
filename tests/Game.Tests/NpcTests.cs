using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NpcTests
{
    // Frames, one at a time and at most MOST of them, until DONE holds; whether it holds.
    static bool until(Func<bool> done, int most)
    {
        for (int i = 0; i < most && !done(); i++) StandIn.frames(1);
        return done();
    }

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

            Assert.True(until(() => npc.gameObject.activeSelf, 6000));
            Assert.Equal(8, world.gameTime.hour);
            Assert.Equal(world.sceneManager.currentScene.gateway.transform.position.x, npc.transform.position.x, 0.5);

            Assert.True(until(() => npc.actController.currentAct != null, 6000));
            Goods bin = (Goods)npc.actController.currentAct.managerPart;
            Assert.Equal("TrashBin", bin.name);
            Assert.Equal("翻垃圾桶", npc.actController.currentAct.data.Name);
            Assert.Equal(bin.transform.position.x, npc.transform.position.x, 0.5);
            Assert.True(npc.uiSpeakFrame.gameObject.activeSelf);
            Assert.Contains(npc.uiSpeakText.text, new[] { "看看今天有什么好东西", "垃圾桶里说不定有宝贝" });
            Assert.Empty(StandIn.exceptions);
        }
    }

    // NpcAi row 3: NPC 2 keeps the shop counter from 09:00 (hard action 4, 看店). With the player away at the bin it
    // only greets; once the player walks up to the counter it says its reaction line (ReAction 3).
    [Fact]
    public void NpcReactsToPlayerWhoComesNear()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("scene 1201", 300);
            GameWorldManager world = GameWorldManager.instance;
            Npc keeper = world.characterManager.findNpc(2);
            Goods[] goods = world.sceneManager.currentScene.GetComponentsInChildren<Goods>();
            MainScene.tap(goods.Single(g => g.name == "TrashBin"), 300);

            until(() => keeper.actController.currentAct != null, 8000);
            Assert.Equal("看店", keeper.actController.currentAct.data.Name);
            Assert.Equal(9, world.gameTime.hour);
            Assert.Equal("开门啦", keeper.uiSpeakText.text);

            Player player = world.player;
            Assert.True(player.getDistance(keeper) > world.system.characterTalkDist);
            MainScene.tap(goods.Single(g => g.name == "ShopCounter"), 0);
            until(() => keeper.uiSpeakText.text != "开门啦", 150);
            Assert.Equal("小朋友,想买点什么?", keeper.uiSpeakText.text);
            Assert.True(keeper.uiSpeakFrame.gameObject.activeSelf);
            Assert.True(player.getDistance(keeper) <= world.system.characterTalkDist);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
