using System.Linq;
using UnityEngine;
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
}
