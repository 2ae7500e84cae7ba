/*
 * Builds two value attributes from a temporary config file and registers the logic variables for
 * expressions. It then runs an add function whose argument is an expression over the first
 * attribute, and checks the sum lands on the second.
 */
using System.Collections.Generic;
using System.IO;
using GameLogic;
using Xunit;

public class ExpressionCalculatorTests
{
    [Fact]
    public void FunctionArgumentExpressionReadsLogicVariable()
    {
        string config = Path.Combine(Path.GetTempPath(), "expr_attr_" + System.Guid.NewGuid().ToString("N") + ".dat");
        File.WriteAllText(config, "[测试体质]\nType=Value\n[测试智慧]\nType=Value\n");
        Dictionary<string, AttributeObject> atts = AttributeObject.CreateByConfig(config);
        File.Delete(config);
        AttributeValue con = (AttributeValue)atts["测试体质"];
        AttributeValue wis = (AttributeValue)atts["测试智慧"];
        Assert.True(con.onLogicDataInit(LogicManager.instance));
        ExpressionCalculator.setVarObjDict(LogicManager.instance.logicVariateDist);
        con.value = 10;

        // "增加" with a non-numeric argument keeps it as an expression, evaluated on operate.
        FunctionEntry fe = new FunctionEntry();
        // With 测试体质 at 10, the expression is -(4 - 10) * 2 + Max / Max = 12 + 1 = 13, which is
        // added to 测试智慧.
        fe.set(wis.createIndexNode(), wis.functionDict[AttributeValue.NAME_FUNC_AddValue], "-(4 - 测试体质) * 2 + 测试体质Max / 测试体质Max");
        Assert.True(fe.operate());

        Assert.Equal(13, wis.value);
    }
}
