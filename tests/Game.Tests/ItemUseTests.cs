using System.Linq;
using UnityEngine;
using Xunit;

public class ItemUseTests
{
    // A new game; the cabinet's first item (橘子) taken into the player's pack, then the pack alone (key B closes the
    // panel, key B again opens the pack).
    static ItemGoods takeOrangeAndOpenPack()
    {
        MainScene.newGame();
        Goods cabinet = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>()
            .Single(g => g.storeType == Goods.StoreType.Storage);
        MainScene.tap(cabinet, 150);
        MainScene.click("uiSubFuncBtn", 30);
        StandIn.pressKey(KeyCode.B);
        StandIn.frames(5);
        StandIn.pressKey(KeyCode.B);
        StandIn.frames(5);
        return GameWorldManager.instance.player.goodsPack.itemList.Single();
    }

    // 橘子 in the pack offers 吃 (Action 10201): clicking it starts the action; each cycle raises 饱食度 by 20 (AttributeFunction 4)
    // and costs half the usage rate, so after two cycles the orange is used up, leaves the pack and the action ends.
    [Fact]
    public void EatingFoodRaisesSatietyAndUsesItUp()
    {
        using (new MainScene())
        {
            ItemGoods orange = takeOrangeAndOpenPack();
            MainScene.command("饱食度 20");
            Player player = GameWorldManager.instance.player;
            double before = player.getAttribute("饱食度").value;
            MainScene.click("uiOptFrame", 5);
            Assert.Equal("吃", GameUI_ItemActionFrame.instance.uiActGroup.GetComponentInChildren<GameUI_ActionOption>().uiTextName.text);
            MainScene.click("ActOption(Clone)", 5);
            Assert.Equal(10201, player.actController.currentAct.data.ActionId);
            StandIn.frames(100);
            Assert.True(player.getAttribute("饱食度").value > before + 30);
            Assert.Empty(player.goodsPack.itemList);
            Assert.Null(player.actController.currentAct);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Eating (Action 10201, CycleEffect2 = AttributeFunction 6) adds the buff 饱足: its HUD button shows and 体质 is
    // 100 higher while it lasts; 60 game minutes after the last bite it expires, the button goes and 体质 is back.
    [Fact]
    public void EatingGivesTimedBuffThatExpires()
    {
        using (new MainScene())
        {
            takeOrangeAndOpenPack();
            Player player = GameWorldManager.instance.player;
            MainScene.command("体质 500");
            double constitution = player.info.Constitution.value;
            MainScene.click("uiOptFrame", 5);
            MainScene.click("ActOption(Clone)", 100);
            Assert.Null(player.actController.currentAct);
            Assert.NotNull(StandIn.findActive("uiBuffBtnGroup/饱足"));
            Assert.Equal(constitution + 100, player.info.Constitution.value);

            StandIn.frames(1800);
            Assert.Null(StandIn.findActive("uiBuffBtnGroup/饱足"));
            Assert.Equal(constitution, player.info.Constitution.value);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Console `feature 1` gives the first pack item feature 1 精致 (FeatureData.pkg): its row shows "精致的" and the
    // feature's addCost (2) and level raise what the item costs.
    [Fact]
    public void ConsoleFeatureLabelsItemAndRaisesItsCost()
    {
        using (new MainScene())
        {
            ItemGoods orange = takeOrangeAndOpenPack();
            float buyCost = GameWorldManager.instance.getItemBuyCost(orange);
            StandIn.pressKey(KeyCode.B);
            MainScene.command("feature 1");
            StandIn.pressKey(KeyCode.B);
            StandIn.frames(5);
            var opt = GameUI_InteractMainFrame.instance.uiPlayerOpt.GetComponentInChildren<GameUI_InteractItemOption>();
            Assert.Equal("精致的", opt.uiFeatureList[0].text);
            Assert.Equal(5, orange.cost);
            Assert.True(GameWorldManager.instance.getItemBuyCost(orange) > buyCost);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
