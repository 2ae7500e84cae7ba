using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TravelTests
{
    // A new game, then the console's "event <id>": the dialog shows the event's story and one option per result.
    static GameEventUI_Option[] newGameWithEvent()
    {
        MainScene.newGame();
        MainScene.command("event 001-0001-0001");
        Assert.Equal("你六岁了，邻居家的哥哥说希望小学就在附近。", StandIn.findActive("uiMain/uiTextStory").GetComponent<Text>().text);
        return StandIn.findActive("uiOptionsGrid").GetComponentsInChildren<GameEventUI_Option>();
    }

    // Choosing the second result shows its text; closing the dialog applies its function (金钱 +10).
    [Fact]
    public void ChosenEventResultApplies()
    {
        using (new MainScene())
        {
            var options = newGameWithEvent();
            Assert.Equal(new[] { "去学校看看", "在家帮忙" }, options.Select(o => o.uiTextName.text));
            double money = GameWorldManager.instance.player.info.Money.value;
            Assert.True(PointerInput.click(options[1].uiBtn.gameObject));
            StandIn.frame();
            Assert.Equal("你留在家里帮妈妈做家务，得到了零花钱。", StandIn.findActive("uiResult/uiTextStory").GetComponent<Text>().text);
            MainScene.click("uiBtnClose");
            Assert.Equal(money + 10, GameWorldManager.instance.player.info.Money.value);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // At New Game the map is closed (it opens only by its button or key M).
    [Fact]
    public void MapIsClosedAtNewGame()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Assert.False(GameMap.instance.gameObject.activeInHierarchy);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // The first result unlocks the school; the map (key M) then shows its site, not the undiscovered shop's, and
    // moving there changes scene.
    [Fact]
    public void MapTravelsToUnlockedScene()
    {
        using (new MainScene())
        {
            Assert.True(PointerInput.click(newGameWithEvent()[0].uiBtn.gameObject));
            StandIn.frame();
            MainScene.click("uiBtnClose");
            StandIn.pressKey(KeyCode.M);
            StandIn.frames(2);
            Assert.Null(StandIn.findActive("Site1201"));
            MainScene.click("Site1101");
            MainScene.click("uiMoveBtn", 100);
            Assert.Equal(1101, GameWorldManager.instance.sceneManager.currentScene.sceneID);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Console "<skill> <exp>" raises 绘画 to level 1 (its level effect: 魅力 +300); key S lists it with one star.
    [Fact]
    public void SkillLevelShowsInSkillPanel()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("魅力 500");
            double charisma = GameWorldManager.instance.player.info.Charisma.value;
            MainScene.command("绘画 150", 0);
            StandIn.pressKey(KeyCode.S);
            StandIn.frames(2);
            Assert.Equal("绘画", StandIn.findActive("SkillItem(Clone)/UI_Text_SkillName").GetComponent<Text>().text);
            Assert.Equal(1, StandIn.findActive("SkillItem(Clone)/UI_StarArea").transform.childCount);
            Assert.Equal(charisma + 300, GameWorldManager.instance.player.info.Charisma.value);
            Assert.Empty(StandIn.exceptions);
        }
    }
}
