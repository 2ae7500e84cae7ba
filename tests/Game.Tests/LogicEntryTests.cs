using System;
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
}
