/*
 * Maps a logic object's method index to a Chinese display label, choosing the enum by the object's
 * runtime type.
 */
using GameLogic;

public static class LogicObjectMethodEnum
{
    /// <summary>
    /// The type checks run in order, and the first match decides which Method enum idx is cast to.
    /// A type that passes several checks therefore gets the first matching branch's labels.
    /// </summary>
    static public string getMethodNameByEnum(ILogicObject ao, int idx)
    {
        if(ao is AttributeGradeValue)
        {
            // AttributeGradeValue shares its first four labels with AttributeValue and adds two
            // level-range variants.
            switch ((AttributeGradeValue.Method)idx)
            {
                case AttributeGradeValue.Method.OM_MODIFY_VALUE:
                    return "增加";
                case AttributeGradeValue.Method.OM_MODIFY_VALUE_TEMPORARY:
                    return "临时增加";
                case AttributeGradeValue.Method.OM_SET:
                    return "置为";
                case AttributeGradeValue.Method.OM_INCREASE_BY_PERCENT:
                    return "按比增加";
                case AttributeGradeValue.Method.OM_MODIFY_VALUE_BY_LEVEL:
                    return "级别范围增加";
                case AttributeGradeValue.Method.OM_MODIFY_VALUE_TEMPORARY_BY_LEVEL:
                    return "级别范围临时增加";
            }
        }
        else if(ao is AttributeValue)
        {
            switch ((AttributeValue.Method)idx)
            {
                case AttributeValue.Method.OM_MODIFY_VALUE:
                    return "增加";
                case AttributeValue.Method.OM_MODIFY_VALUE_TEMPORARY:
                    return "临时增加";
                case AttributeValue.Method.OM_SET:
                    return "置为";
                case AttributeValue.Method.OM_INCREASE_BY_PERCENT:
                    return "按比增加";
            }
        }
        else if(ao is AttributeValueArray)
        {
            // The array labels cover setting values, setting descriptions, or both.
            switch ((AttributeValueArray.Method)idx)
            {
                case AttributeValueArray.Method.OM_SET_VALUSE:
                    return "设置值";
                case AttributeValueArray.Method.OM_SET_DESCS:
                    return "设置描述";
                case AttributeValueArray.Method.OM_SET_DESCS_VALUE:
                    return "设置描述和值";
            }
        }
        else if(ao is AttributeLevel)
        {
            // The level labels separate experience changes from level changes, with temporary, set
            // and range variants.
            switch ((AttributeLevel.Method)idx)
            {
                case AttributeLevel.Method.OM_MODIFY_EXP:
                    return "经验值增加";
                case AttributeLevel.Method.OM_MODIFY_LEVEL:
                    return "等级增加";
                case AttributeLevel.Method.OM_MODIFY_LEVEL_TEMPORARY:
                    return "等级临时增加";
                case AttributeLevel.Method.OM_SET_LEVEL:
                    return "等级置为";
                case AttributeLevel.Method.OM_MODIFY_EXP_RANGE:
                    return "经验范围增加";
            }
        }
        else if(ao is AttributeZeal)
        {
            // The zeal labels cover consumption, restore rate, level cap and percentage increase.
            switch ((AttributeZeal.Method)idx)
            {
                case AttributeZeal.Method.OM_CHANGE_SPEED:
                    return "增加消耗值";
                case AttributeZeal.Method.OM_CHANGE_RESTORE:
                    return "增加恢复速率";
                case AttributeZeal.Method.OM_MODIFY_MAX:
                    return "增加等级上限";
                case AttributeZeal.Method.OM_INCREASE_BY_PERCENT:
                    return "按比增加值";
            }
        }

        // Reached for an unlisted type or an idx with no matching case. It logs the object's
        // titleName and idx, and the caller gets null instead of a label.
        UnityEngine.Debug.LogWarning("未找到枚举对应方法:"+ao.titleName+"/"+idx);
        return null;
    }   
}
