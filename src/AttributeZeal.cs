/*
 * Tracks a value that is split into grades by a configured list of thresholds, together with a
 * grade cap, a per-step refill amount and a per-step drain amount. Config lines parsed by
 * _onLoadConfigData set the base drain, the refill time and the thresholds, and reading the
 * thresholds calls reset(), which fills the value up to the cap. Value changes go through
 * _addValue, which clamps the value to [0, maxValue] and raises onValueChangedEvent. When the
 * value leaves its grade's band, _addValue also recomputes the grade and raises
 * onGradeChangedEvent. The static function table applies buffs that leave a negated undo entry,
 * and the static condition table compares the grade or the cap with arguments.
 */
using UnityEngine;
using GameLogic;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class AttributeZeal : AttributeObject
{
    public const string NAME_COND_GradeGreaterEqual = "大于等于";
    public delegate void onGradeChanged(int oldGrade, int newGrade);
    public delegate void onValueChanged(double oldVal, double newVal);
    public event onValueChanged onValueChangedEvent;
    public event onGradeChanged onGradeChangedEvent;
    public const string NAME_COND_GradeLessEqual = "小于等于";
    public const string NAME_COND_GradeInRange = "范围内";
    public const string NAME_COND_GradeOutRange = "范围外";
    public const string NAME_COND_MaxGradeGreaterEqual = "上限大于等于";
    public const string NAME_COND_MaxGradeLessEqual = "上限小于等于";
    public const string NAME_COND_MaxGradeInRange = "上限范围内";
    public const string NAME_COND_MaxGradeOutRange = "上限范围外";
    #region -- Functions --
    public const string NAME_FUNC_AddDownValue = "增加消耗值";
    public const string NAME_FUNC_AddUpTimeRatio = "增加恢复速率";
    public const string NAME_FUNC_AddMaxGrade = "增加等级上限";
    public const string NAME_FUNC_AddValueRatio = "按比增加值";
    public enum Method { OM_CHANGE_SPEED, OM_CHANGE_RESTORE, OM_MODIFY_MAX, OM_INCREASE_BY_PERCENT }
    #endregion

    VariateObject _maxGrade = new VariateObject("MaxGrade", 0);
    VariateObject _val = new VariateObject("Value", 0);
    VariateObject _grade = new VariateObject();
    /// <summary>
    /// Index 0 holds 0 and index i holds the upper bound of grade i, so grade i covers values above
    /// list[i-1] up to list[i]. With GradeList=10,30,60 the list is [0,10,30,60], and a value of 25
    /// is grade 2.
    /// </summary>
    List<double> _gradeList = new List<double>();
    double _initMaxGrade = 1;
    double _upTimeRatio = 1;
    double _downValue;
    double _upValue;
    double _upTime;
    bool _active = false;

    double _initUpTime;
    double _initDownValue;
    /// <summary>
    /// Buff totals are kept apart from the configured bases so that undoing a buff subtracts
    /// exactly what was added. The effective drain is the base plus the buff, floored at 0, and the
    /// cap is the base plus the buff, clamped.
    /// </summary>
    double _dynamicDownValue;
    double _dynamicMaxGrade;

    protected int _dot = DEFAULT_DOT;

    public AttributeZeal()
    {

    }
    public override double value
    {
        get
        {
            return _val.value;
        }
        set
        {
            // Goes through _addValue with the difference, so the result is clamped and events
            // fire; assigning 100 when maxValue is 60 stores 60.
            _addValue(value - _val.value);
        }
    }
    public int maxGrade
    {
        get
        {
            return (int)_maxGrade.value;
        }
    }
    public double maxValue
    {
        get
        {
            // The threshold of the cap grade, which is the highest value _addValue allows.
            return _gradeList[(int)_maxGrade.value];
        }
    }
    public int grade
    {
        get
        {
            return (int)_grade.value;
        }
    }
    public int upTime
    {
        get
        {
            return (int)_upTime;
        }
    }
    public double upValue
    {
        get
        {
            return _upValue;
        }
    }
    public double downValue
    {
        get
        {
            return _downValue;
        }
    }
    public override string valueString
    {
        get
        {
            string result;
            // Needs at least two list entries, which the GradeList config provides. With value 25,
            // grade 2, cap 3 and thresholds 10,30,60 this starts "25:2/3 (10,30,60)" and is
            // followed by the Up and Down amounts.
            result = _val.value + ":" + _grade.value + "/" + _maxGrade.value + " (" + _gradeList[1];
            for (int i = 2; i < _gradeList.Count; i++ )
            {
                result += ("," + _gradeList[i]);
            }
            result += ")";
            result += ("[Up:" + upValue);
            result += ("]  [Down:" + downValue + "]");
            return result;
        }
    }
    public bool active
    {
        get
        {
            return _active;
        }
        set
        {
            _active = value;
        }
    }
    public override Dictionary<string, FunctionData> functionDict
    {
        get
        {
            return _funcDict;
        }
    }
    public override Dictionary<string, ConditionData> conditionDict
    {
        get
        {
            return _condDict;
        }
    }
    #region
    public override void reset()
    {
        // Clears buffs and fills the value to the threshold of the cap, so after reset the grade
        // equals the cap. The refill amount is computed last because it depends on the grade just
        // set.
        _active = false;
        _upTimeRatio = 1;
        _dynamicDownValue = 0;
        _dynamicMaxGrade = 0;

        _downValue = _initDownValue;
        _maxGrade.value = _initMaxGrade;
        _grade.value = _maxGrade.value;
        _val.value = maxValue;
        _updateUpTime();
    }
    override protected bool _onLoadConfigData(string str)
    {
        // Each line is key=value and is matched by substring in this order, so a line is handled
        // by the first key it contains. "UpTime=20" splits into "UpTime" and "20".
        if(str.Contains("DownValue")&&str.Contains("="))
        {
            string[] vals = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (vals.Length >= 2)
                _initDownValue = double.Parse(vals[1]);
        }
        else if (str.Contains("UpTime") && str.Contains("="))
        {
            string[] vals = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
            if(vals.Length>=2)
                _initUpTime = double.Parse(vals[1]);
        }
            else  if (str.Contains("Dot") && str.Contains("="))
        {
            string[] vals = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (vals.Length >= 2)
                _dot = int.Parse(vals[1]);
        }
        else if (str.Contains("GradeList") && str.Contains("="))
        {
            string[] vals = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (vals.Length >= 2)
            {
                string[] valsList = vals[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                // The leading 0 is the lower bound of grade 1. reset() runs as soon as the
                // thresholds are read, so DownValue and UpTime lines must come earlier for reset
                // to use them.
                _gradeList.Add(0d);
                foreach (string listVal in valsList)
                {
                    _gradeList.Add(double.Parse(listVal));
                }

                if(_gradeList.Count==1)//如果读不出来GradeList，至少设置为Max
                    _gradeList.Add(double.MaxValue);
                this.reset();
            }
        }
        return true;
    }
    protected override bool _onInit(LogicManager lm)
    {
        // && stops at the first registration that fails, so the later variates stay unregistered
        // and false is returned.
        return lm.registerLogicVariate(this,_grade) &&
            lm.registerLogicVariate(this,_maxGrade) &&
            lm.registerLogicVariate(this ,_val);
    }
    protected override void binary_onSave(System.IO.BinaryWriter bw)
    {
        // Nine doubles in a fixed order that binary_onLoad reads back in the same order. The cap
        // itself is not written but rebuilt from the saved base and buff, and the configured bases
        // come from config rather than from the save.
        bw.Write(_grade.value);
        bw.Write(_initMaxGrade);
        bw.Write(_val.value);
        bw.Write(_downValue);
        bw.Write(_upValue);
        bw.Write(_upTime);
        bw.Write(_dynamicDownValue);
        bw.Write(_dynamicMaxGrade);
        bw.Write(_upTimeRatio);
    }
    protected override bool binary_onLoad(System.IO.BinaryReader br)
    {
        _grade.value = br.ReadDouble();
        _initMaxGrade = br.ReadDouble();
        _val.value = br.ReadDouble();
        _downValue = br.ReadDouble();
        _upValue = br.ReadDouble();
        _upTime = br.ReadDouble();
        _dynamicDownValue = br.ReadDouble();
        _dynamicMaxGrade = br.ReadDouble();
        _upTimeRatio = br.ReadDouble();
        // Rebuilds the cap from base plus buff; if the loaded grade is above the cap, the grade
        // and value drop to it.
        _updateMaxGrade();
        return true;
    }
    protected override void xml_onSave(System.Xml.XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement(_name);

        xWriter.WriteAttributeString("grade", _grade.value + "");
        xWriter.WriteAttributeString("initMaxGrade", _initMaxGrade + "");
        xWriter.WriteAttributeString("value", _val.value + "");
        xWriter.WriteAttributeString("downValue", _downValue + "");
        xWriter.WriteAttributeString("upValue", _upValue + "");
        xWriter.WriteAttributeString("upTime", _upTime + "");
        xWriter.WriteAttributeString("dynamicDown", _dynamicDownValue + "");
        xWriter.WriteAttributeString("dynamicMaxGrade", _dynamicMaxGrade + "");
        xWriter.WriteAttributeString("upTimeRatio", _upTimeRatio + "");

        xWriter.WriteEndElement();
    }
    protected override bool xml_onLoad(System.Xml.XmlReader xReader)
    {
        // Moves to the next element start, then reads all nine attributes; if any is missing,
        // GetAttribute returns null and double.Parse throws.
        do
        {
            xReader.Read();
        } while (xReader.NodeType != System.Xml.XmlNodeType.Element);

        _grade.value = double.Parse(xReader.GetAttribute("grade"));
        _initMaxGrade = double.Parse(xReader.GetAttribute("initMaxGrade"));
        _val.value = double.Parse(xReader.GetAttribute("value"));
        _downValue = double.Parse(xReader.GetAttribute("downValue"));
        _upValue = double.Parse(xReader.GetAttribute("upValue"));
        _upTime = double.Parse(xReader.GetAttribute("upTime"));
        _dynamicDownValue = double.Parse(xReader.GetAttribute("dynamicDown"));
        _dynamicMaxGrade = double.Parse(xReader.GetAttribute("dynamicMaxGrade"));
        _upTimeRatio = double.Parse(xReader.GetAttribute("upTimeRatio"));
        _updateMaxGrade();
        return true;
    }
    #endregion
    #region
    public void up()
    {
        // One refill step of the amount computed in _updateUpTime, clamped at maxValue by
        // _addValue.
        _addValue(_upValue);
    }
    public void down()
    {
        // One drain step of _downValue, clamped at 0 by _addValue.
        _addValue(-_downValue);
    }
    //func
    /// <param name="add">增加百分比</param>
    public bool addUpTimeRatio(double add, FunctionEntry buf=null)
    {
        // add is a percent: 25 turns a ratio of 1 into 1.25, which shortens a refill time of 20
        // steps to 16. The undo entry stores -25, which brings the ratio back to 1.
        _upTimeRatio += add / 100;
        _updateUpTime();
        if (buf != null)
        {
            ValueArgs args = new ValueArgs();
            args.value = -add;
            buf.set(createIndexNode(), _funcDict[NAME_FUNC_AddUpTimeRatio], args);
        }
        return true;
    }
    public bool addDynamicDownValue(double add, FunctionEntry buf = null)
    {
        // A base of 5 with a buff of -8 gives -3, which is stored as 0. The buff total stays -8,
        // so undoing with +8 restores exactly 5.
        _dynamicDownValue += add;
        _downValue = _dynamicDownValue + _initDownValue;
        if (_downValue < 0)
            _downValue = 0;

        if (buf != null)
        {
            ValueArgs args = new ValueArgs();
            args.value = -add;
            buf.set(createIndexNode(), _funcDict[NAME_FUNC_AddDownValue], args);
        }
        return true;
    }
    public bool addDynamicMaxGrade(double add, FunctionEntry buf = null)
    {
        // With three thresholds, a base cap of 2 and a buff of +5 give 7, which is clamped to 3; a
        // buff of -4 clamps to 1.
        _dynamicMaxGrade += add;
        _updateMaxGrade();
        if (buf != null)
        {
            ValueArgs args = new ValueArgs();
            args.value = -add;
            buf.set(createIndexNode(), _funcDict[NAME_FUNC_AddMaxGrade], args);
        }
        return true;
    }
    /// <param name="add">10表示percent为 10</param>
    public bool addValueWithRatio(double add)
    {
        // add is a percent of the cap's threshold: with maxValue 60, an add of 10 adds 6.
        _addValue(maxValue*add / 100);
        return true;
    }
    public void initMaxGrade(int grade)
    {
        // Only the upper end is clamped. The value is filled to that grade's threshold, and any
        // cap buff is dropped.
        if (grade >= _gradeList.Count)
            grade = _gradeList.Count - 1;
        _initMaxGrade = grade;
        _dynamicMaxGrade = 0;
        _maxGrade.value = _initMaxGrade;
        _grade.value = _maxGrade.value;
        _val.value = _gradeList[grade];
        _updateUpTime();
    }
    #endregion

    void _addValue(double add)
    {
        double oldVal = _val.value;
        // The cap's threshold is read before the change so the clamp below uses it.
        double _maxValue = maxValue;
        _val.value += add;
        if (_val.value > _maxValue)
            _val.value = _maxValue;
        else if (_val.value < 0)
            _val.value = 0;


        // Events fire only on a real change; an add that clamps back to the old value raises
        // nothing.
        if (oldVal != _val.value)
        {
            int oldGrade = (int)_grade.value;
            if (onValueChangedEvent != null)
            {
                onValueChangedEvent(oldVal, _val.value);
            }

            // The grade is recomputed only when the value leaves the band (list[oldGrade-1],
            // list[oldGrade]]. From 25 in grade 2 of [0,10,30,60], adding 10 gives 35, which is
            // above 30, so the grade becomes 3. The grade event can fire with equal grades, as
            // when a grade-1 value falls to 0 and stays in grade 1.
            if (_val.value > _gradeList[oldGrade] ||
                _val.value <= _gradeList[oldGrade - 1])
            {
                _onUpdateGrade();
                int newGrade = (int)_grade.value;
                if (onGradeChangedEvent != null)
                    onGradeChangedEvent(oldGrade, newGrade);
            }
        }
    }
    void _updateUpTime()
    {
        // The refill amount fills the current grade's threshold in _upTime steps: an initUpTime of
        // 20, a ratio of 1 and a threshold of 30 give 1.5 per step. A non-positive time refills
        // the whole threshold in one step. The amount reflects the grade at the time of this call.
        _upTime = _initUpTime / _upTimeRatio;
        double thisVal = _gradeList[(int)_grade.value];
        _upValue = _upTime <= 0 ? thisVal : thisVal / _upTime;
    }
    void _updateMaxGrade()
    {
        // The cap clamps to [1, Count-1]. Grade and value are pulled down whenever the clamped cap
        // is below the current grade.
        _maxGrade.value =  _dynamicMaxGrade + _initMaxGrade;
        if (_maxGrade.value >= _gradeList.Count)
            _maxGrade.value = _gradeList.Count - 1;
        else if (_maxGrade.value < 1)
            _maxGrade.value = 1;
        if (_maxGrade.value < _grade.value)
        {
            _grade.value = _maxGrade.value;
            _val.value = _gradeList[(int)_grade.value];
        }
    }
    void _onUpdateGrade()
    {
        // Picks the lowest grade whose threshold reaches the value; if the value is above every
        // threshold, the grade stays as it was.
        for (int i = 1; i < _gradeList.Count; i++)
        {
            if (_val.value <= _gradeList[i])
            {
                _grade.value = i;
                break;
            }
        }
    }
    //------------------------------------------
    public static Dictionary<string, GameLogic.ConditionData> _condDict = new Dictionary<string, GameLogic.ConditionData>()
        {
            {NAME_COND_GradeGreaterEqual,new ConditionData(NAME_COND_GradeGreaterEqual,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Int },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).grade>= args.value);
                })},
                {NAME_COND_GradeLessEqual,new ConditionData(NAME_COND_GradeLessEqual,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Int },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).grade<= args.value);
                })},
                {NAME_COND_GradeInRange,new ConditionData(NAME_COND_GradeInRange,ValueArgs.Type.intList,new List<ArgsInputType>(){ArgsInputType.UIntRange },
                delegate(ILogicObject target,ValueArgs args)
                {
                    // Both ends are inclusive, so the range [2,3] holds for grades 2 and 3; each
                    // out-of-range condition is the exact complement of its in-range partner.
                    return ((target as AttributeZeal).grade>= args.valueList[0]&&(target as AttributeZeal).grade <= args.valueList[1] );
                })},
                {NAME_COND_GradeOutRange,new ConditionData(NAME_COND_GradeOutRange,ValueArgs.Type.intList,new List<ArgsInputType>(){ArgsInputType.UIntRange },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).grade< args.valueList[0]||(target as AttributeZeal).grade > args.valueList[1] );
                })},
                //------------
                {NAME_COND_MaxGradeGreaterEqual,new ConditionData(NAME_COND_MaxGradeGreaterEqual,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Int },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).maxGrade>= args.value);
                })},
                {NAME_COND_MaxGradeLessEqual,new ConditionData(NAME_COND_MaxGradeLessEqual,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Int },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).maxGrade<= args.value);
                })},
                {NAME_COND_MaxGradeInRange,new ConditionData(NAME_COND_MaxGradeInRange,ValueArgs.Type.intList,new List<ArgsInputType>(){ArgsInputType.UIntRange },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).maxGrade>= args.valueList[0]&&(target as AttributeZeal).maxGrade <= args.valueList[1] );
                })},
                {NAME_COND_MaxGradeOutRange,new ConditionData(NAME_COND_MaxGradeOutRange,ValueArgs.Type.intList,new List<ArgsInputType>(){ArgsInputType.UIntRange },
                delegate(ILogicObject target,ValueArgs args)
                {
                    return ((target as AttributeZeal).maxGrade < args.valueList[0]||(target as AttributeZeal).maxGrade > args.valueList[1] );
                })},
        };
    /// <summary>
    /// Shared by all instances. Each entry scales the argument by count*(1+extValue), so a value of
    /// 10 with count 2 and extValue 0.5 gives 30. The ratio-based value add passes no buffer, so it
    /// records no undo entry.
    /// </summary>
    public static Dictionary<string, GameLogic.FunctionData> _funcDict = new Dictionary<string, GameLogic.FunctionData>()
        {
            {NAME_FUNC_AddDownValue,new FunctionData(NAME_FUNC_AddDownValue,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Double },
                delegate(ILogicObject target,ValueArgs args,int count,FunctionEntry buf)
                {
                    return (target as AttributeZeal).addDynamicDownValue(args.value*count*(1+args.extValue),buf);
                })},
                {NAME_FUNC_AddUpTimeRatio,new FunctionData(NAME_FUNC_AddUpTimeRatio,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Ratio },
                delegate(ILogicObject target,ValueArgs args,int count,FunctionEntry buf)
                {
                    return (target as AttributeZeal).addUpTimeRatio(args.value*count*(1+args.extValue),buf);
                })},
                {NAME_FUNC_AddMaxGrade,new FunctionData(NAME_FUNC_AddMaxGrade,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Int },
                delegate(ILogicObject target,ValueArgs args,int count,FunctionEntry buf)
                {
                    return (target as AttributeZeal).addDynamicMaxGrade(args.value*count*(1+args.extValue),buf);
                })},
                {NAME_FUNC_AddValueRatio,new FunctionData(NAME_FUNC_AddValueRatio,ValueArgs.Type.int_,new List<ArgsInputType>(){ArgsInputType.Ratio },
                delegate(ILogicObject target,ValueArgs args,int count,FunctionEntry buf)
                {
                    return (target as AttributeZeal).addValueWithRatio(args.value*count*(1+args.extValue));
                })},
        };
}
