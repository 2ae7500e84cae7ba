using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PlayerStatusTests
{
    // A buff added at the console gets a HUD button named after it; holding the button shows its name and
    // description, its one-off effect (体质 -100) holds while it lasts and is undone when it is removed.
    [Fact]
    public void ConsoleBuffShowsButtonTipAndEffect()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Player player = GameWorldManager.instance.player;
            MainScene.command("体质 500");
            MainScene.command("buff 绝症");
            Assert.Equal(400, player.info.Constitution.value);

            GameObject btn = StandIn.findActive("uiBuffBtnGroup/绝症");
            Assert.Equal("绝症", btn.GetComponentInChildren<Text>().text);
            EventTriggerListener.Get(btn).OnPointerDown(new PointerEventData(EventSystem.current));
            StandIn.frame();
            GameObject tips = StandIn.findActive("GameSceneUI2/uiTips");
            Assert.Equal(new[] { "绝症", "无法治愈的疾病,身体一天天衰弱下去" },
                         tips.GetComponentsInChildren<Text>().Select(t => t.text).ToArray());
            EventTriggerListener.Get(btn).OnPointerUp(new PointerEventData(EventSystem.current));
            Assert.False(tips.activeSelf);

            MainScene.command("buff -绝症");
            Assert.Equal(500, player.info.Constitution.value);
            Assert.Null(StandIn.findActive("uiBuffBtnGroup/绝症"));
            Assert.Empty(StandIn.exceptions);
        }
    }

    // An objective added at the console gets a HUD row and an entry in the objective frame; once its condition
    // holds (饱食度 over 800) it is done: the reward (金钱 +10) is paid, the row goes and the flag says done.
    [Fact]
    public void ConsoleObjectiveShowsAndCompletes()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Player player = GameWorldManager.instance.player;
            MainScene.command("obj mvo1");
            Assert.Equal("吃饱饭", StandIn.findActive("uiObjectives/ObjectiveItem(Clone)/Title").GetComponent<Text>().text);
            MainScene.click("uiObjectiveBtn");
            Assert.Equal("饱食度大于800", StandIn.findActive("ObjectiveOption(Clone)/uiDesc").GetComponent<Text>().text);
            MainScene.click("uiObjectiveFrame/UiMainFrame/CloseBtn");

            double money = player.money;
            MainScene.command("饱食度 900");
            Assert.Equal(money + 10, player.money);
            Assert.Null(StandIn.findActive("uiObjectives/ObjectiveItem(Clone)"));
            Assert.Equal(1, player.flagData.objectiveFlag["mvo1"]);
            Assert.Empty(StandIn.exceptions);
        }
    }

    // An objective whose one-minute time limit runs out fails: its fail effect (金钱 +10) is paid and shown among the
    // failure tips, and the flag says failed.
    [Fact]
    public void TimedObjectiveFailsWithItsEffects()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Player player = GameWorldManager.instance.player;
            var step = new ObjectiveData.Objective { name = "限时", timeType = ObjectiveData.TimeType.TimeLength, timeLength = 1 };
            var effect = GameLogic.LogicManager.buildFunctionEntry("金钱", AttributeValue.NAME_FUNC_AddValue, "10");
            effect.buildDynamicDatas();
            effect.desc = "金钱+10";
            step.uncompleteEffects.Add(effect);
            var data = new ObjectiveData { id = "timed" };
            data.objectiveDict[step.name] = step;
            GameObjectiveFactory.instance.dataDict[data.id] = data;

            double money = player.money;
            MainScene.command("obj timed");
            MainScene.waitFor(() => player.flagData.objectiveFlag["timed"] == -1);
            Assert.Equal(-1, player.flagData.objectiveFlag["timed"]);
            Assert.Equal(money + 10, player.money);
            Assert.Contains(player.canvas.GetComponentsInChildren<Text>(true), t => t.text == "金钱+10");
            Assert.Empty(StandIn.exceptions);
        }
    }

    // Age 12 ends the game (not as a death), also while a season's time aside is up: back at the title, the end
    // aside plays its curtain out and leaves game time running again (GameWorldManager.gameAsideCount back at 0),
    // and quitting at the title saves nothing.
    [Fact]
    public void AgeTwelveEndsGameWithEndAside()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("season 1");
            MainScene.command("年龄 12");
            Assert.Equal("GameStartupStage", MainGame.instance.currentStage.sName);
            GameAside aside = Object.FindObjectOfType<GameAside>();
            Assert.IsNotType<GameAsideDeath>(aside);
            StandIn.frames(60);
            Assert.True(aside == null);
            Assert.Equal(0, GameWorldManager.instance.gameAsideCount);
            StandIn.quit();
            Assert.False(System.IO.File.Exists(DataPathManager.saveData + "data.sav"));
            Assert.Empty(StandIn.exceptions);
        }
    }

    // A lowering that crosses its limit stops at the limit: 体质 500 lowered by 300 with the limit at 400 ends at 400.
    [Fact]
    public void LoweringStopsAtItsLimit()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Player player = GameWorldManager.instance.player;
            MainScene.command("体质 500");
            player.reviseGrade(player.info.Constitution, -300, 400, 0, 0, "", 0, null, false, false);
            Assert.Equal(400, player.info.Constitution.value);
        }
    }

    // A day's growth does not reward overeating: with nutrition at three times the need the constitution grows no
    // more than at twice the need, where the gain bottoms out.
    [Fact]
    public void OvereatingGrowsNoMoreThanTwiceTheNeed()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            Player player = GameWorldManager.instance.player;
            System.Func<double, double> dayGain = times =>
            {
                MainScene.command("体质 500");
                player.info.Exercise.value = 0;
                player.info.Nutrition.value = times * player.info.NeedNutrition.value;
                player.ontimeUpdater.onDayUpdate(1);
                return player.info.Constitution.value - 500;
            };
            Assert.Equal(dayGain(2), dayGain(3));
        }
    }
}
