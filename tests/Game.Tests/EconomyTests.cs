using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class EconomyTests
{
    // A new game with 100 money and the given console commands, moved to the shop scene 1201; then a tap on its
    // goods NAME, which walks the player there and opens the interaction panel.
    static Goods touchInShop(string name, params string[] commands)
    {
        MainScene.newGame();
        MainScene.command("money 100", 1);
        foreach (string c in commands)
            MainScene.command(c, 1);
        MainScene.command("scene 1201", 1);
        StandIn.frames(300);
        Goods goods = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>().Single(g => g.name == name);
        MainScene.tap(goods, 200);
        return goods;
    }

    static GameUI_InteractItemOption[] goodsItems()
    {
        return GameUI_InteractMainFrame.instance.uiGoodsOptGroup.GetComponentInChildren<GameUI_InteractGoodsOption>()
            .uiItemStore.GetComponentsInChildren<GameUI_InteractItemOption>();
    }

    // The counter is the Shop.tbl shop (scene 1201, class 3001, index 1): its fixed goods 橘子 and 面包 plus one random
    // pick. The buy button of 面包 (cost 5) takes the money and puts a copy into the pack; fixed goods stay on sale.
    [Fact]
    public void ShopCounterSellsItsGoods()
    {
        using (new MainScene())
        {
            Goods counter = touchInShop("ShopCounter");
            Assert.Equal(GameWorldManager.instance.sceneManager.findGoods(1201, 3001, 1), counter);
            Assert.Equal(3, counter.goodsPack.itemList.Count);
            var bread = goodsItems().First(o => o.item.uName == "面包");
            Assert.Equal("5", bread.uiSubFuncBtn.GetComponentInChildren<Text>().text);

            Assert.True(PointerInput.click(bread.uiSubFuncBtn.gameObject));
            StandIn.frames(5);
            Player player = GameWorldManager.instance.player;
            Assert.Equal(95, player.money);
            Assert.Equal("面包", player.goodsPack.itemList.Single().uName);
            Assert.Contains(counter.goodsPack.itemList, ig => ig.uName == "面包");
            Assert.Empty(StandIn.exceptions);
        }
    }

    // The play screen shows the money. With too little, the buy button of 面包 (cost 5) has the system say so; with
    // enough, the shown money falls by the cost.
    [Fact]
    public void BuyShowsMoneyAndSaysWhenTooLittle()
    {
        using (new MainScene())
        {
            touchInShop("ShopCounter", "money 4");
            Text money = StandIn.findActive("uiMoney").GetComponent<Text>();
            Assert.Equal("4.0", money.text);
            var bread = goodsItems().First(o => o.item.uName == "面包");
            Assert.True(PointerInput.click(bread.uiSubFuncBtn.gameObject));
            StandIn.frame();
            Assert.Equal("= =钱不够!", StandIn.findActive("GameSystemSpeaker(Clone)").GetComponent<SystemSpeaker>().uiSpeakText.text);

            MainScene.command("money 10", 1);
            Assert.True(PointerInput.click(bread.uiSubFuncBtn.gameObject));
            StandIn.frames(2);
            Assert.Equal("5.0", money.text);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // The shelf (SellShop) stocks random-sale items (橘子, 面包) over time; a bought one leaves the shelf for the pack.
    [Fact]
    public void SellShelfStocksRandomSaleItemsAndSellsThem()
    {
        using (new MainScene())
        {
            Goods shelf = touchInShop("SellShelf");
            Assert.NotEmpty(shelf.goodsPack.itemList);
            Assert.All(shelf.goodsPack.itemList, ig => Assert.True(ig.itemData.canRandomSell));
            var opt = goodsItems().First();
            ItemGoods item = opt.item;
            double cost = GameWorldManager.instance.getItemBuyCost(item);

            Assert.True(PointerInput.click(opt.uiSubFuncBtn.gameObject));
            StandIn.frames(5);
            Player player = GameWorldManager.instance.player;
            Assert.Equal(100 - cost, player.money, 3);
            Assert.Contains(item, player.goodsPack.itemList);
            Assert.DoesNotContain(item, shelf.goodsPack.itemList);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // The bin offers its rummage act (6); after six game minutes the player reports what the search gave.
    [Fact]
    public void TrashBinRummage()
    {
        using (new MainScene())
        {
            touchInShop("TrashBin");
            var act = GameUI_InteractMainFrame.instance.uiGoodsOptGroup.GetComponentInChildren<GameUI_ActionOption>();
            Assert.Equal("翻垃圾桶", act.uiTextName.text);
            Assert.True(PointerInput.click(act.gameObject));
            StandIn.frames(600);
            Assert.Matches("^(翻遍了|嘿嘿~找到了|呼呼~好累)", GameWorldManager.instance.player.uiSpeakText.text);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Each rummage cycle (act 6, CycleEffect2 = AttributeFunction 5) adds 10 exp to 拾荒: one search (five cycles)
    // fills half of its bar in the skill panel (key S), a second one raises it to level 1.
    [Fact]
    public void RummagingRaisesScavengingSkill()
    {
        using (new MainScene())
        {
            Goods bin = touchInShop("TrashBin");
            Assert.True(PointerInput.click(StandIn.findActive("ActOption(Clone)")));
            StandIn.frames(600);
            StandIn.pressKey(KeyCode.S);
            StandIn.frames(2);
            Assert.Equal("拾荒", StandIn.findActive("SkillItem(Clone)/UI_Text_SkillName").GetComponent<Text>().text);
            Assert.Equal(0.5f, StandIn.findActive("SkillItem(Clone)/UI_Slider_ExpBar").GetComponent<Slider>().value);
            StandIn.pressKey(KeyCode.S);
            MainScene.tap(bin, 30);
            Assert.True(PointerInput.click(StandIn.findActive("ActOption(Clone)")));
            StandIn.frames(600);
            Assert.Equal(1, GameWorldManager.instance.player.skillManager.getSkill("拾荒").level);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Once the player knows recipe 30001 (console "make"), key A opens the recipe viewer on its class 手工: the recipe,
    // its materials and its result.
    [Fact]
    public void KeyAShowsKnownRecipes()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("make 30001", 1);
            StandIn.pressKey(KeyCode.A);
            StandIn.frames(2);
            var viewer = GameItemFormulaViewer.instance;
            Assert.True(viewer.uiMainFrame.activeSelf);
            Assert.Equal("毛巾", viewer.uiItemFormulaGroup.GetComponentInChildren<GameItemFormulaViewFormulaBtn>().uiName.text);
            Assert.Equal(new[] { "橘子", "面包", "毛巾" },
                viewer.uiItemFormulaOption.GetComponentsInChildren<GameItemFormulaViewItemBtnUI>().Select(b => b.uiName.text));
            Assert.Empty(StandIn.exceptions);
        }
    }

    // The workbench's make tab lists the known recipes of its class. Choosing 毛巾 with 橘子 and 面包 in the pack runs
    // the make act; when it completes 毛巾 takes their place. Chosen again without them, it is refused and makes nothing.
    [Fact]
    public void WorkbenchMakesKnownRecipe()
    {
        using (new MainScene())
        {
            Goods workbench = touchInShop("Workbench", "make 30001", "item 橘子 0", "item 面包 0");
            Player player = GameWorldManager.instance.player;
            var row = GameUI_InteractMainFrame.instance.uiGoodsOptGroup.GetComponentInChildren<GameUI_ItemFormulaOption>();
            Assert.Equal("毛巾", row.uiTextName.text);
            Assert.True(PointerInput.click(row.gameObject));
            StandIn.frames(300);
            Assert.IsType<GameItemMakeAction>(player.actController.currentAct.checker);
            StandIn.frames(620);
            Assert.Null(player.actController.currentAct);
            Assert.Equal("毛巾", player.goodsPack.itemList.Single().uName);
            Assert.Contains(player.GetSomeTipsGroup.GetComponentsInChildren<Text>(true), t => t.text == "制作完成");

            MainScene.tap(workbench, 200);
            row = GameUI_InteractMainFrame.instance.uiGoodsOptGroup.GetComponentInChildren<GameUI_ItemFormulaOption>();
            Assert.True(PointerInput.click(row.gameObject));
            StandIn.frames(2);
            Assert.Equal("材料或技能不够...", player.uiSpeakText.text);
            Assert.Null(player.actController.currentAct);
            Assert.Equal("毛巾", player.goodsPack.itemList.Single().uName);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
