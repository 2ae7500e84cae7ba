using System;
using System.Collections.Generic;
using System.IO;
using GameLogic;
using Xunit;

public class LogicEntryTests
{
    [Fact]
    public void ValueAttributeAddAndEqualRunWithSingleArgs()
    {
        // An attribute from config text as GameWorldManager.init builds them, registered as Player does,
        // then a condition and a function on it declared with ValueArgs.Type.Single.
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dat");
        File.WriteAllText(file, "[测试体力]\nType=Value\nMax=100\n");
        AttributeObject att = AttributeObject.CreateByConfig(file)["测试体力"];
        LogicManager.instance.registerLogicObject(att);
        att.onLogicDataInit(LogicManager.instance);

        ConditionEntry cond = LogicManager.buildConditionEntry("测试体力", AttributeValue.NAME_COND_Equal, "30");
        FunctionEntry func = LogicManager.buildFunctionEntry("测试体力", AttributeValue.NAME_FUNC_AddValue, "30");
        cond.buildDynamicDatas();
        func.buildDynamicDatas();

        Assert.False(cond.check());
        Assert.True(func.operate());
        Assert.Equal(30, att.value);
        Assert.True(cond.check());
    }

    // The pack's load-ratio conditions read their whole-number argument as a percent, as the item tip shows the load:
    // 面包 and 橘子 (0.5) in a pack that carries 1 load it to 50%.
    [Fact]
    public void PackLoadRatioConditionsReadPercent()
    {
        using (new MainScene())
        {
            MainScene.newGame();
            MainScene.command("item 面包 1");
            MainScene.command("item 橘子 1");
            GameWorldManager.instance.player.goodsPack.weightLimit = 1;
            var paths = new List<string> { "主角", "道具" };
            ConditionEntry atLeast = LogicManager.buildConditionEntry(paths, GoodsPack.NAME_COND_SpaceNumGreaterEqual, "40");
            ConditionEntry atMost = LogicManager.buildConditionEntry(paths, GoodsPack.NAME_COND_SpaceNumLessEqual, "40");
            atLeast.buildDynamicDatas();
            atMost.buildDynamicDatas();
            Assert.True(atLeast.check());
            Assert.False(atMost.check());
        }
    }
}
