using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class InteractPanelTests
{
    static void click(string name) { Assert.True(PointerInput.click(StandIn.findActive(name)), name); StandIn.frames(30); }

    static string[] names(GameUI_InteractOption opt)
    {
        return opt.GetComponentsInChildren<GameUI_InteractItemOption>().Select(o => o.uiName.text).ToArray();
    }

    // In a new game, tapping the home's cabinet walks the player to it and opens the panel: the player's pack
    // beside the cabinet's items; an item's take button moves it into the player's pack and list.
    [Fact]
    public void TouchedStorageOpensPanelAndTakeMovesItem()
    {
        string dir = Path.Combine(Path.GetTempPath(), "interact-" + Guid.NewGuid().ToString("N"));
        try
        {
            StandIn.reset();
            Application.persistentDataPath = dir;
            StandIn.loadPlaceholder(File.ReadAllText(Path.Combine(StandIn.projectRoot, "host", "MainScene.txt")));
            StandIn.frame();
            click("uiNewGameBtn");
            click("Page1");
            click("Page2");
            Goods cabinet = GameWorldManager.instance.sceneManager.currentScene.GetComponentsInChildren<Goods>()
                .Single(g => g.storeType == Goods.StoreType.Storage);
            Vector3 p = Camera.main.WorldToScreenPoint(cabinet.transform.position);
            StandIn.touch(new Vector2(p.x, p.y));
            StandIn.frames(150);

            var frame = GameUI_InteractMainFrame.instance;
            var goodsOpt = frame.uiGoodsOptGroup.GetComponentInChildren<GameUI_InteractGoodsOption>();
            Assert.True(frame.uiPlayerOpt.gameObject.activeInHierarchy);
            Assert.Empty(names(frame.uiPlayerOpt));
            Assert.Equal(new[] { "橘子", "面包", "毛巾" }, names(goodsOpt));

            click("uiSubFuncBtn");
            Assert.Equal(new[] { "橘子" }, names(frame.uiPlayerOpt));
            Assert.Equal(new[] { "面包", "毛巾" }, names(goodsOpt));
            Assert.Equal("橘子", GameWorldManager.instance.player.goodsPack.itemList.Single().uName);
            Assert.Equal(2, cabinet.goodsPack.itemList.Count);
            Assert.Empty(StandIn.exceptions);
        }
        finally { if (Directory.Exists(dir)) Directory.Delete(dir, true); }
    }
}
