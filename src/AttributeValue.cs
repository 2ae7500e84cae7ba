/*
 * Holds one numeric attribute whose current value is rebuilt from a base part, a temporary part
 * and a multiplier, then clamped to a configurable minimum and maximum and rounded. Game logic
 * reaches it through two static tables of named conditions and functions, whose delegates cast the
 * target to AttributeValue and call its public mutators. Most mutators change one stored part
 * through _revise, which calls _updateValue and raises onValueChangedEvent with the resulting
 * difference. Only the three stored parts are saved; the current value is recomputed after every
 * load. Subclasses extend saving, loading, reset and recalculation through the protected virtual
 * hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;

using GameLogic;

public class AttributeValue : AttributeObject
{
    /// <summary>
    /// The condition and function name constants are both the dictionary keys and the names given
    /// to ConditionData and FunctionData, so renaming one changes how the entry is looked up.
    /// </summary>
    public const string NAME_COND_Equal = "等于";
    public const string NAME_COND_Unequal = "不等于";
    public const string NAME_COND_Greater= "大于";
    public const string NAME_COND_Less  = "小于";
    public const string NAME_COND_GreaterEqual = "大于等于";
    public const string NAME_COND_LessEqual = "小于等于";
    public const string NAME_COND_InRange = "范围内";
    public const string NAME_COND_OutRange = "范围外";

    public const string NAME_FUNC_AddValue = "增加";
    public const string NAME_FUNC_AddValueWithLimit = "增加(限制)";
    public const string NAME_FUNC_AddValueBuf = "临时增加";
    public const string NAME_FUNC_SetValue = "置为";
    public const string NAME_FUNC_AddValueRatio = "按比增加";
    public const string NAME_FUNC_RandomSetValue = "随机置为";
    public enum Method { OM_MODIFY_VALUE, OM_MODIFY_VALUE_TEMPORARY, OM_SET, OM_INCREASE_BY_PERCENT }

    /// <summary>
    /// The handler receives the change in the current value, not the amount requested: with current
    /// 95, max 100 and an add of 10, it gets 5.
    /// </summary>
    public delegate void onValueChanged(double addValue);
    public event onValueChanged onValueChangedEvent;

    /// <summary>
    /// _cur is derived and is overwritten by _updateValue. _max and _min are registered as their
    /// own variates. Their names are matched in config lines. By default the minimum is 0, so
    /// negative results clamp to 0.
    /// </summary>
    protected VariateObject _cur = new VariateObject();
    protected VariateObject _max = new VariateObject("Max", double.MaxValue);
    protected VariateObject _min = new VariateObject("Min", 0);
    /// <summary>
    /// Base part, temporary part and multiplier; the current value is (base + temporary) *
    /// multiplier.
    /// </summary>
    protected double _staticVal = 0;
    protected double _dynamicVal = 0;
    protected double _ratio = 1;

    /// <summary>
    /// Number of decimal places kept when the current value is rounded.
    /// </summary>
    protected int _dot = DEFAULT_DOT;

    /// <summary>
    /// Setting replaces only the base part, so the temporary part and multiplier still apply: with
    /// multiplier 1.5, setting 10 reads back as 15.
    /// </summary>
    public override double value { get { return _cur.value; } set { _revise(value, (a, b) => { a._staticVal = b; }); } }
    public double max { get { return _max.value; } }
    public double min { get { return _min.value; } }
    /// <summary>
    /// Position of the current value between min and max: min 0, max 200, current 50 gives 0.25.
    /// </summary>
    public double ratio { get { return (_cur.value - _min.value )/ (_max.value - _min.value); } }
    public double bufferRatio { get { return _ratio; } }
    public override string valueString { get { return _cur.value.ToString(); } }
    public double baseValue { get { return _staticVal; } }
    public double bufferValue { get { return _dynamicVal; } }

    public override Dictionary<string, FunctionData> functionDict { get { return _funcDict; } }
    public override Dictionary<string, ConditionData> conditionDict { get { return _condDict; } }
    /// <summary>
    /// Shared by every instance and filled once by the static constructor.
    /// </summary>
    public static Dictionary<string, ConditionData> _condDict;
    public static Dictionary<string, FunctionData> _funcDict;


    /// <summary>
    /// Single-value conditions compare the rounded current value with args.value plus
    /// args.extValue.
    /// </summary>
    static ConditionData.Condition condEqual = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value == (args.value + args.extValue); };
    static ConditionData.Condition condUnequal = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value != (args.value + args.extValue); };
    static ConditionData.Condition condGreater = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value > (args.value + args.extValue); };
    static ConditionData.Condition condLess = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value < (args.value + args.extValue); };
    static ConditionData.Condition condGreaterEqual = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value >= (args.value + args.extValue); };
    static ConditionData.Condition condLessEqual = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value <= (args.value + args.extValue); };
    /// <summary>
    /// Range conditions take valueList[0] as the lower and valueList[1] as the upper bound, both
    /// inclusive, and ignore extValue.
    /// </summary>
    static ConditionData.Condition condInRange = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value >= args.valueList[0] && (target as AttributeValue)._cur.value <= args.valueList[1]; };
    static ConditionData.Condition condOutRange = (ILogicObject target, ValueArgs args) => { return (target as AttributeValue)._cur.value < args.valueList[0] || (target as AttributeValue)._cur.value > args.valueList[1]; };

    /// <summary>
    /// The amount is scaled by count and by 1 + extValue: value 10, count 3, extValue 0.2 adds 36.
    /// </summary>
    static FunctionData.Function funcAddValue = (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => 
    {
        return (target as AttributeValue).addValue(args.value * (double)count * (1 + args.extValue));
    };

    static FunctionData.Function funcAddValueWithLimit = (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => 
    {
        // valueList[0] is the amount to scale and valueList[1] the limit passed to
        // addValueWithLimit.
        return (target as AttributeValue).addValueWithLimit(args.valueList[0] * (double)count * (1 + args.extValue), args.valueList[1]);
    };

    static FunctionData.Function funcAddValueBuf = (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) =>
    {
        return (target as AttributeValue).addDynamicValue(args.value * (double)count * (1 + args.extValue), buf);
    };

    static FunctionData.Function funcSetValue = (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => 
    {
        // Setting ignores count and extValue.
        return (target as AttributeValue).setValue(args.value);
    };

    static FunctionData.Function funcRandomSetValue = (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) =>
    {
        // Both bounds are truncated to int before drawing.
        return (target as AttributeValue).setRandomValue((int)args.valueList[0], (int)args.valueList[1]);
    };

    static FunctionData.Function funcAddValueRatio = (ILogicObject target, ValueArgs args, int count, FunctionEntry buf) => 
    {
        // The scaled amount is a percentage added to the multiplier.
        return (target as AttributeValue).addRatio(args.value * (double)count * (1 + args.extValue), buf);
    };

    /// <summary>
    /// Each entry pairs a key with its argument shape, input types and delegate; Range entries are
    /// the ones whose delegates read valueList.
    /// </summary>
    static AttributeValue()
    {
        _condDict = new Dictionary<string, ConditionData>()
            {
                { NAME_COND_Equal, new ConditionData(NAME_COND_Equal, ValueArgs.Type.Single, new List<ArgsInputType>(){ ArgsInputType.Double }, condEqual) },
                { NAME_COND_Unequal, new ConditionData(NAME_COND_Unequal, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, condUnequal) },
                { NAME_COND_Greater, new ConditionData(NAME_COND_Greater, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, condGreater) },
                { NAME_COND_Less, new ConditionData(NAME_COND_Less, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, condLess) },
                { NAME_COND_GreaterEqual, new ConditionData(NAME_COND_GreaterEqual, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, condGreaterEqual) },
                { NAME_COND_LessEqual, new ConditionData(NAME_COND_LessEqual, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, condLessEqual) },
                { NAME_COND_InRange, new ConditionData(NAME_COND_InRange, ValueArgs.Type.Range, new List<ArgsInputType>() { ArgsInputType.DoubleRange }, condInRange) },
                { NAME_COND_OutRange, new ConditionData(NAME_COND_OutRange, ValueArgs.Type.Range, new List<ArgsInputType>() { ArgsInputType.DoubleRange }, condOutRange) }
            };

        _funcDict = new Dictionary<string, FunctionData>()
            {
                { NAME_FUNC_AddValue, new FunctionData(NAME_FUNC_AddValue , ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, funcAddValue) },
                { NAME_FUNC_AddValueWithLimit, new FunctionData(NAME_FUNC_AddValueWithLimit, ValueArgs.Type.Range, new List<ArgsInputType>() { ArgsInputType.Double, ArgsInputType.Limit }, funcAddValueWithLimit) },
                { NAME_FUNC_AddValueBuf, new FunctionData(NAME_FUNC_AddValueBuf, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, funcAddValueBuf) },
                { NAME_FUNC_SetValue, new FunctionData(NAME_FUNC_SetValue, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Double }, funcSetValue) },
                { NAME_FUNC_RandomSetValue, new FunctionData(NAME_FUNC_RandomSetValue, ValueArgs.Type.Range, new List<ArgsInputType>() { ArgsInputType.DoubleRange }, funcRandomSetValue) },
                { NAME_FUNC_AddValueRatio, new FunctionData(NAME_FUNC_AddValueRatio, ValueArgs.Type.Single, new List<ArgsInputType>() { ArgsInputType.Ratio }, funcAddValueRatio) }
            };
    }

    /// <summary>
    /// Writes 0 straight into the current value, without clamping to min, recalculating or raising
    /// the change event.
    /// </summary>
    public override void reset()
    {
        _ratio = 1;
        _staticVal = 0;
        _dynamicVal = 0;
        _cur.value = 0;
        _onReset();
    }

    /// <summary>
    /// Matching is by substring in this order: Max name, Min name, then "Dot", so a line containing
    /// both "Max" and "Min" sets the maximum. "Max=100" sets _max to 100. A malformed number makes
    /// Parse throw. Every line, recognised or not, returns true.
    /// </summary>
    protected override bool _onLoadConfigData(string str)
    {
        if (str.Contains(_max.name) && str.Contains("="))
        {
            string[] sArray = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            if (sArray.Length >= 2)
            {
                _max.value = Double.Parse(sArray[1]);
            }
            return true;
        }

        if (str.Contains(_min.name) && str.Contains("="))
        {
            string[] sArray = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            if (sArray.Length >= 2)
            {
                _min.value = Double.Parse(sArray[1]);
            }
            return true;
        }

        if (str.Contains("Dot") && str.Contains("="))
        {
            string[] sArray = str.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            if (sArray.Length >= 2)
            {
                _dot = int.Parse(sArray[1]);
            }
            return true;
        }

        return true;
    }

    protected override bool _onInit(LogicManager lm)
    {
        // The && chain stops at the first failed registration, so later variates stay
        // unregistered.
        return lm.registerLogicVariate(this, _cur) && lm.registerLogicVariate(this, _max) && lm.registerLogicVariate(this, _min);
    }

    protected override void binary_onSave(BinaryWriter bw)
    {
        // The write order must match the read order in binary_onLoad.
        bw.Write(_staticVal);
        bw.Write(_dynamicVal);
        bw.Write(_ratio);

        _onBinarySave(bw);
    }

    protected override bool binary_onLoad(BinaryReader br)
    {
        _staticVal = br.ReadDouble();
        _dynamicVal = br.ReadDouble();
        _ratio = br.ReadDouble();

        _onBinaryLoad(br);

        // The current value is not stored, so it is rebuilt here; no change event is raised.
        _updateValue();

        return true;
    }

    protected override void xml_onSave(XmlTextWriter xWriter)
    {
        // Writes one element named after _name, carrying the three stored parts as attributes.
        xWriter.WriteStartElement(_name);
        xWriter.WriteAttributeString("static", _staticVal.ToString());
        xWriter.WriteAttributeString("dynamic", _dynamicVal.ToString());
        xWriter.WriteAttributeString("ratio", _ratio.ToString());

        _onXmlSave(xWriter);

        xWriter.WriteEndElement();
    }

    protected override bool xml_onLoad(XmlReader xReader)
    {
        // Advances to the next element node so the attributes are read from the attribute's own
        // element.
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);

        _staticVal = Double.Parse(xReader.GetAttribute("static"));
        _dynamicVal = Double.Parse(xReader.GetAttribute("dynamic"));
        _ratio = Double.Parse(xReader.GetAttribute("ratio"));

        _onXmlLoad(xReader);

        _updateValue();

        return true;
    }

    //////////////////////// save and load function designed for user to use
    protected virtual void _onBinarySave(BinaryWriter bw)
    {

    }
    protected virtual void _onBinaryLoad(BinaryReader br)
    {

    }
    protected virtual void _onXmlSave(XmlTextWriter xWriter)
    {

    }
    protected virtual void _onXmlLoad(XmlReader xReader)
    {

    }

    protected virtual void _onReset() { }
    protected virtual void _onValueUpdated() { }

    protected delegate void MethodDel(AttributeValue av, double args);
    /// <summary>
    /// Snapshots the current value, lets del change a stored part, recomputes, then treats any
    /// difference within ERROR_VALUE as no change. It returns true only on a real change and raises
    /// the event only when notify is set. Adding 5 while already at max returns false with no
    /// event.
    /// </summary>
    protected virtual bool _revise(double args, MethodDel del, bool notify = true)
    {
        double old = _cur.value;

        del(this, args);

        _updateValue();

        double delta = _cur.value - old;
        if (Math.Abs( delta) > ERROR_VALUE)
        {
            if (notify && onValueChangedEvent != null)
            {
                onValueChangedEvent(delta);
            }
            return true;
        }

        return false;
    }

    public bool addValue(double add, bool notify = true)
    {
        return _revise(add, (AttributeValue a, double b) => { a._staticVal += b; }, notify);
    }

    /// <summary>
    /// The limit caps the base part in the direction of the add. With base 80, limit 100 and add
    /// 30, the add is cut to 20. With a negative add, the limit acts as a floor. An add of 0 takes
    /// the negative branch, so it returns false when base is at or below the limit.
    /// </summary>
    public bool addValueWithLimit(double add, double limit, bool notify = true)
    {
        if (add > 0)
        {
            if (_staticVal >= limit)
            {
                return false;
            }

            if (_staticVal + add > limit)
            {
                add = limit - _staticVal;
            }
        }
        else
        {
            if (_staticVal <= limit)
            {
                return false;
            }

            if (_staticVal + add < limit)
            {
                add = limit - _staticVal;
            }
        }

        return _revise(add, (AttributeValue a, double b) => { a._staticVal += b; }, notify);
    }

    public bool setValue(double val)
    {
        return _revise(val, (AttributeValue a, double b) => { a._staticVal = b; }, true);
    }

    public bool setRandomValue(int from, int to)
    {
        // Next excludes its upper bound, hence to + 1 so that to itself can be drawn.
        System.Random rd = new System.Random();
        int num = rd.Next(from, to + 1);
        return setValue(num);
    }

    /// <summary>
    /// add is a percentage: 50 raises the multiplier by 0.5. This skips _revise and calls
    /// _updateValue directly, so no event fires and the result is always true.
    /// </summary>
    public bool addRatio(double add, FunctionEntry buf = null)
    {
        _ratio += add / 100;

        _updateValue();

        // When buf is given, it records the negated amount against the same ratio function, so
        // running that entry undoes this change.
        if (buf != null)
        {
            ValueArgs va = new ValueArgs();
            va.value = -add;

            buf.set(this.createIndexNode(), _funcDict[NAME_FUNC_AddValueRatio], va);
        }

        return true;
    }

    public bool addDynamicValue(double add, FunctionEntry buf = null)
    {
        // Temporary changes never raise the event, and the method returns true whether or not the
        // value moved.
        _revise(add, (AttributeValue a, double b) => { _dynamicVal += b; }, false);

        if (buf != null)
        {
            ValueArgs va = new ValueArgs();
            va.value = -add;

            // Records the negated amount against the temporary-add function so buf can later
            // remove the change.
            buf.set(this.createIndexNode(), _funcDict[NAME_FUNC_AddValueBuf], va);
        }

        return true;
    }

    /// <summary>
    /// Replaces the whole temporary part and notifies listeners of any change.
    /// </summary>
    public void resetDynamicValue(double set = 0)
    {
        _revise(set, (AttributeValue a, double b) => { _dynamicVal = b; }, true);
    }

    /// <summary>
    /// The base part is clamped first so it cannot drift past the bounds. The combined result is
    /// then clamped again. With min 0 and max 100, base 90, temporary 20 and multiplier 1 gives
    /// 110, stored as 100. Base 40, temporary 10 and multiplier 1.5 gives 75.
    /// </summary>
    protected void _updateValue()
    {
        if (_staticVal > _max.value)
        {
            _staticVal = _max.value;
        }
        else if (_staticVal < _min.value)
        {
            _staticVal = _min.value;
        }

        _cur.value = (_staticVal + _dynamicVal) * _ratio;
        if (_cur.value > _max.value)
        {
            _cur.value = _max.value;
        }
        else if (_cur.value < _min.value)
        {
            _cur.value = _min.value;
        }

        // Rounding comes after clamping, and the subclass hook sees the final value.
        _cur.value = Math.Round(_cur.value, _dot);

        _onValueUpdated();
    }
}
