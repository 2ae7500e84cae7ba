using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class InteractPanelTests
{
    static string[] names(GameUI_InteractOption opt)
    {
        return opt.GetComponentsInChildren<GameUI_InteractItemOption>().Select(o => o.uiName.text).ToArray();
    }

    // In a new game, tapping the home's cabinet walks the player to it and opens the panel: the player's pack
    // beside the cabinet's items; an item's take button moves it into the player's pack and list.
    [Fact]
    public void TouchedStorageOpensPanelAndTakeMovesItem()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Goods cabinet = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>()
                .Single(g => g.storeType == Goods.StoreType.Storage);
            MainScene.tap(cabinet, 150);

            var frame = GameUI_InteractMainFrame.instance;
            var goodsOpt = frame.uiGoodsOptGroup.GetComponentInChildren<GameUI_InteractGoodsOption>();
            Assert.True(frame.uiPlayerOpt.gameObject.activeInHierarchy);
            Assert.Empty(names(frame.uiPlayerOpt));
            Assert.Equal(new[] { "橘子", "面包", "毛巾" }, names(goodsOpt));

            MainScene.click("uiSubFuncBtn", 30);
            Assert.Equal(new[] { "橘子" }, names(frame.uiPlayerOpt));
            Assert.Equal(new[] { "面包", "毛巾" }, names(goodsOpt));
            Assert.Equal("橘子", GameWorldManager.instance.player.goodsPack.itemList.Single().uName);
            Assert.Equal(2, cabinet.goodsPack.itemList.Count);
            Assert.Empty(StandIn.exceptions);
        }
    }

    static GameObject subBtn(GameUI_InteractOption opt, ItemGoods item)
    {
        return opt.GetComponentsInChildren<GameUI_InteractItemOption>().Single(o => o.item == item).uiSubFuncBtn.gameObject;
    }

    // The player's half: at the home cabinet an item's put button moves it into the cabinet's list; at the shop
    // counter an item's sell button shows its sell cost, pays it and moves the item into the counter's pack.
    [Fact]
    public void PlayerItemPutIntoCabinetAndSoldAtShop()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("item 毛巾 1");
            MainScene.command("item 面包 1");
            Player player = GameWorldManager.instance.player;
            ItemGoods towel = player.goodsPack.itemList.Single(ig => ig.uName == "毛巾");
            ItemGoods bread = player.goodsPack.itemList.Single(ig => ig.uName == "面包");
            Goods cabinet = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>()
                .Single(g => g.storeType == Goods.StoreType.Storage);
            MainScene.tap(cabinet, 150);

            var frame = GameUI_InteractMainFrame.instance;
            Assert.True(PointerInput.click(subBtn(frame.uiPlayerOpt, towel)));
            StandIn.frames(5);
            Assert.Contains(towel, cabinet.goodsPack.itemList);
            Assert.Equal(new[] { "面包" }, names(frame.uiPlayerOpt));
            Assert.Equal(2, names(frame.uiGoodsOptGroup.GetComponentInChildren<GameUI_InteractGoodsOption>()).Count(n => n == "毛巾"));

            MainScene.command("scene 1201", 1);
            StandIn.frames(300);
            Goods counter = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>().Single(g => g.name == "ShopCounter");
            MainScene.tap(counter, 200);
            double money = player.money;
            float cost = GameWorldManager.instance.getItemSellCost(bread);
            GameObject sell = subBtn(frame.uiPlayerOpt, bread);
            Assert.Equal(cost.ToString(), sell.GetComponentInChildren<Text>().text);
            Assert.True(PointerInput.click(sell));
            StandIn.frames(5);
            Assert.Equal(money + cost, player.money, 3);
            Assert.Contains(bread, counter.goodsPack.itemList);
            Assert.Empty(player.goodsPack.itemList);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // A tap on the home's bed opens the panel with its act 睡觉; sleeping raises the sleep need (睡眠值).
    [Fact]
    public void TouchedBedOffersSleepWhichRaisesSleepNeed()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("scene 1001", 300);
            Goods bed = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>().Single(g => g.name == "Bed2010");
            MainScene.tap(bed, 300);
            var act = GameUI_InteractMainFrame.instance.uiGoodsOptGroup.GetComponentInChildren<GameUI_ActionOption>();
            Assert.Equal("睡觉", act.uiTextName.text);
            double before = GameWorldManager.instance.player.info.Sleep.value;
            Assert.True(PointerInput.click(act.gameObject));
            StandIn.frames(300);
            Assert.True(GameWorldManager.instance.player.info.Sleep.value > before);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // An item dropped from the pack (console "item ~ 面包") lies in the scene; a click on it walks the player there and
    // picks it up into the pack again.
    [Fact]
    public void DroppedItemIsPickedUpByClick()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("item 面包 1");
            MainScene.command("item ~ 面包");
            Player player = GameWorldManager.instance.player;
            Assert.Empty(player.goodsPack.itemList);
            MainScene.click("ItemGoods(Clone)", 200);
            Assert.Equal("面包", player.goodsPack.itemList.Single().uName);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
