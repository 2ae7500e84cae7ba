/*
 * Tracks an experience-based level: experience accumulates against a per-level threshold list and
 * rolls over into the earned (static) level, while a separate temporary (dynamic) bonus is added
 * on top to give the effective level. Every change to experience or thresholds goes through
 * _updateValues, which first rolls experience up or down across thresholds and then recomputes the
 * clamped effective level. The static condition and function tables let generic logic test and
 * modify any instance by name. The level, max level, experience and current threshold are held in
 * VariateObjects registered with the LogicManager, and the binary and XML savers write and read
 * the same fields in the same order.
 */
using System.Collections.Generic;

using GameLogic;
using System.Xml;
using System.IO;

/// <summary>
/// 属性由一个玩家可见的等级与一个值构成，与其它套路的实现方式不同，适合用于专门获取某种经验的技能等。
/// </summary>
public class AttributeLevel : AttributeObject
{
    /// <summary>
    /// Handlers receive the old and new static level; raised by setLevel and addExp only when the
    /// static level actually moved.
    /// </summary>
    public delegate void onLevelChanged(int oldLv, int newLv);
    /// <summary>
    /// addExp passes the requested amount (after any limit clamp), not the experience that was
    /// actually kept; raised when either experience or static level changed.
    /// </summary>
    public delegate void onExpChanged(int addTotalExp);
    /// <summary>
    /// Raised by addExp only for positive amounts.
    /// </summary>
    public delegate void onExpAdded(int addExp);

    public event onLevelChanged onLevelChangedEvent;
    public event onExpChanged onExpChangedEvent;
    public event onExpAdded onExpAddedEvent;

#region static
    public const string NAME_COND_Equal = "等于";
    public const string NAME_COND_Unequal = "不等于";
    public const string NAME_COND_Greater = "大于";
    public const string NAME_COND_Less = "小于";
    public const string NAME_COND_GreaterEqual = "大于等于";
    public const string NAME_COND_LessEqual = "小于等于";
    public const string NAME_COND_InRange = "范围内";
    public const string NAME_COND_OutRange = "范围外";

    public const string NAME_FUNC_AddExp = "经验值增加";
    public const string NAME_FUNC_AddExpWithLvLimit = "经验值增加(限制)";
    public const string NAME_FUNC_AddLevel = "等级增加";
    public const string NAME_FUNC_AddLevelBuf = "等级临时增加";
    public const string NAME_FUNC_SetLevel = "等级置为";
    public const string NAME_FUNC_AddLevelExpRange = "经验范围增加";
    public enum Method { OM_MODIFY_EXP, OM_MODIFY_LEVEL, OM_MODIFY_LEVEL_TEMPORARY, OM_SET_LEVEL, OM_MODIFY_EXP_RANGE }

    

    /// <summary>
    /// Every condition compares the effective level (static plus dynamic bonus, clamped) with the
    /// argument. The range conditions take valueList[0] as low and valueList[1] as high, and
    /// in-range is inclusive at both ends: level 3 passes 3..5, and fails out-of-range for the same
    /// bounds.
    /// </summary>
    public static Dictionary<string, ConditionData>	_condDict = new Dictionary<string, ConditionData>()
													{
													    {NAME_COND_Equal, 	new ConditionData(		NAME_COND_Equal,		ValueArgs.Type.Int,				new List<ArgsInputType> {ArgsInputType.Int},	delegate(ILogicObject target, ValueArgs args) { return (target as AttributeLevel)._level.value ==  args.value; })}
													    ,{NAME_COND_Unequal,new ConditionData(      NAME_COND_Unequal,      ValueArgs.Type.Int,             new List<ArgsInputType> {ArgsInputType.Int},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeLevel)._level.value !=  args.value; })}
													    ,{NAME_COND_Greater,new ConditionData(      NAME_COND_Greater,      ValueArgs.Type.Int,             new List<ArgsInputType> {ArgsInputType.Int},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeLevel)._level.value >  args.value; })}
													    ,{NAME_COND_Less,   new ConditionData(      NAME_COND_Less,         ValueArgs.Type.Int,             new List<ArgsInputType> {ArgsInputType.Int},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeLevel)._level.value <  args.value; })}
													    ,{NAME_COND_GreaterEqual,new ConditionData( NAME_COND_GreaterEqual, ValueArgs.Type.Int,             new List<ArgsInputType> {ArgsInputType.Int},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeLevel)._level.value >=  args.value; })}
													    ,{NAME_COND_LessEqual,new ConditionData(    NAME_COND_LessEqual,    ValueArgs.Type.Int,             new List<ArgsInputType> {ArgsInputType.Int},    delegate(ILogicObject target, ValueArgs args) { return (target as AttributeLevel)._level.value <=  args.value; })}
													    ,{NAME_COND_InRange,new ConditionData(      NAME_COND_InRange,      ValueArgs.Type.IntRange,        new List<ArgsInputType> {ArgsInputType.UIntRange},delegate(ILogicObject target, ValueArgs args) { return ((target as AttributeLevel)._level.value >= args.valueList[0]) && ((target as AttributeLevel)._level.value <= args.valueList[1]); })}
													    ,{NAME_COND_OutRange,new ConditionData(     NAME_COND_OutRange,      ValueArgs.Type.IntRange,        new List<ArgsInputType> {ArgsInputType.UIntRange}, delegate(ILogicObject target, ValueArgs args) { return ((target as AttributeLevel)._level.value < args.valueList[0])  || ((target as AttributeLevel)._level.value > args.valueList[1]); })}
													};

    /// <summary>
    /// Arguments are multiplied by count; the experience functions also multiply by (1 + extValue)
    /// and truncate, e.g. value 10, count 3, extValue 0.5 gives 45. AddLevel and SetLevel go
    /// through setLevel and so clear experience; AddLevelBuf changes only the dynamic bonus and
    /// passes buf along; AddLevelExpRange adds to the threshold at args.index.
    /// </summary>
    public static Dictionary<string, FunctionData>	_funcDict = new Dictionary<string, FunctionData>()
													{
													    {NAME_FUNC_AddExp,		new FunctionData(	NAME_FUNC_AddExp,			ValueArgs.Type.Int,	 new List<ArgsInputType>{ ArgsInputType.Int}, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeLevel).addExp((int)(args.value * count * (1 + args.extValue))); }) }
													    ,{NAME_FUNC_AddExpWithLvLimit,new FunctionData(NAME_FUNC_AddExpWithLvLimit,ValueArgs.Type.IntRange, new List<ArgsInputType> { ArgsInputType.Int, ArgsInputType.Limit }, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeLevel).addExpWithLvLimit((int)(args.valueList[0] * count * (1 + args.extValue)), (int)(args.valueList[1])); }) }
													    ,{NAME_FUNC_AddLevel,	new FunctionData(	NAME_FUNC_AddLevel,			ValueArgs.Type.Int,	 new List<ArgsInputType>{ ArgsInputType.Int}, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeLevel)._addLevel((int)args.value * count); }) }
													    ,{NAME_FUNC_AddLevelBuf,	new FunctionData(	NAME_FUNC_AddLevelBuf,		ValueArgs.Type.Int,	 new List<ArgsInputType>{ ArgsInputType.Int}, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeLevel).addDynamicLevel((int)args.value * count, buf); }) }
													    ,{NAME_FUNC_SetLevel,	new FunctionData(	NAME_FUNC_SetLevel,			ValueArgs.Type.Int,	 new List<ArgsInputType>{ ArgsInputType.Int}, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeLevel)._setLevel((int)(args.value)); }) }
													    ,{NAME_FUNC_AddLevelExpRange,	new FunctionData(	NAME_FUNC_AddLevelExpRange,		ValueArgs.Type.IndexInt, new List<ArgsInputType> { ArgsInputType.UInt, ArgsInputType.Int }, 	delegate(ILogicObject target, ValueArgs args, int count, FunctionEntry buf) { return (target as AttributeLevel).addExpRange(args.index, (int)args.value * count); }) }
													};
    #endregion
    /// <summary>
    /// Earned level driven by experience; _reviseLv keeps it within 0 to Count-1 of the threshold
    /// list.
    /// </summary>
    int _staticLv;
    /// <summary>
    /// Temporary offset on top of the static level; it is not clamped itself, only the sum in
    /// _level is.
    /// </summary>
    int _dynamicLv;

    /// <summary>
    /// Effective level, static plus dynamic clamped to 0..max level; this is what value and the
    /// conditions read.
    /// </summary>
    VariateObject _level = new VariateObject();
    VariateObject _maxLevel = new VariateObject("MaxLv", 0);
    VariateObject _exp = new VariateObject("Exp", 0);
    /// <summary>
    /// Experience needed to leave the current static level, kept equal to _expRangeList[_staticLv].
    /// </summary>
    VariateObject _maxExp = new VariateObject("MaxExp", 0);

    /// <summary>
    /// Entry i is the experience needed to go from level i to i+1; the last entry is the experience
    /// cap at the top level, so max level is Count-1, e.g. [100,200,300] gives levels 0 to 2.
    /// </summary>
    List<int> _expRangeList = new List<int>();
    /// <summary>
    /// Configured thresholds; reset copies from here, so runtime edits to _expRangeList are lost on
    /// reset.
    /// </summary>
    List<int> _initExpRangeList = new List<int>();
    

#region base

    public override double value
    {
        get { return _level.value; }
        // Truncates to int and goes through setLevel, so it sets the static level and clears
        // experience.
        set { setLevel((int)value); }
    }

    public override Dictionary<string, FunctionData> functionDict
    {
        get { return _funcDict; }
    }

    public override Dictionary<string, ConditionData> conditionDict
    {
        get { return _condDict; }
    }

    public override string valueString
    {
        // Gives e.g. "3:50"; the level part includes the dynamic bonus.
        get { return ((int)_level.value).ToString() + ":" + _exp.value.ToString(); }
    }

    public int level
    {
        get { return (int)_level.value; }
    }

    public int maxLevel
    {
        get { return (int)_maxLevel.value; }
    }

    public int exp
    {
        get { return (int)_exp.value; }
    }

    public int maxExp
    {
        // Indexed by the effective level, whereas the _maxExp variate follows the static level, so
        // the two differ while a dynamic bonus is active.
        get { return _expRangeList[(int)_level.value]; }
    }

    /// <summary>
    /// Total experience needed to reach level from zero, the sum of all thresholds below it: with
    /// [100,200,300], level 2 gives 300. Levels above the top clamp to Count-1, and 0 or negative
    /// gives 0.
    /// </summary>
    public int getGrossExp(int level)
    {
        if (level > (_expRangeList.Count - 1))
        {
            level = _expRangeList.Count - 1;
        }

        int exp = 0;
        for (int i = level - 1; i >= 0; --i)
        {
            exp += _expRangeList[i];
        }
        return exp;
    }
    
    public override void reset()
    {
        // _maxExp reads entry 0 below, so at least one configured threshold must exist before
        // reset.
        _expRangeList.Clear();
        _expRangeList.AddRange(_initExpRangeList.ToArray());

        _exp.value = 0;
        _level.value = 0;
        _staticLv = 0;
        _dynamicLv = 0;
        _maxLevel.value = _expRangeList.Count - 1;
        _maxExp.value = _expRangeList[_staticLv];
    }

    protected override bool _onLoadConfigData(string str)
    {
        bool ret = false;
        // Expects text such as "LevelList=100,200,300"; entries are appended, so several matching
        // strings accumulate, and Convert.ToInt32 throws a FormatException on a non-numeric entry.
        if (str.Contains(@"LevelList") &&
            str.Contains("="))
        {
            string[] strs = str.Split(new char[] { '=' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (strs.Length >= 2)
            {
                ret = true;
                string[] levlistStrs = strs[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string s in levlistStrs)
                {
                    _initExpRangeList.Add(System.Convert.ToInt32(s));
                }
            }
        }
        
        // Runs even when the string did not match, rebuilding state from whatever has been
        // configured so far; the return value only reports whether this string was a level list.
        reset();     
        _updateValues();
        return ret;

    }

    public void setName(string name)
    {
        _name = name;
    }

    public void addLvConfig(int expRange)
    {
        // Takes effect at the next reset, which copies the configured list.
        _initExpRangeList.Add(expRange);
    }


    protected override bool _onInit(LogicManager lm)
    {
        // && stops at the first registration that fails, leaving the later variates unregistered.
        return lm.registerLogicVariate(this, _level)
            && lm.registerLogicVariate(this, _maxLevel)
            && lm.registerLogicVariate(this, _exp)
            && lm.registerLogicVariate(this, _maxExp);
    }
#endregion

#region save and read

    protected override void binary_onSave(BinaryWriter bw)
    {
        // The order here must match binary_onLoad: two Int32 levels, two doubles, then one Int32
        // per threshold.
        bw.Write(_staticLv);
        bw.Write(_dynamicLv);
        bw.Write(_exp.value);
        bw.Write(_maxLevel.value);
        foreach (int value in _expRangeList)
        {
            bw.Write(value);
        }
    }

    protected override bool binary_onLoad(BinaryReader br)
    {
        _staticLv = br.ReadInt32();
        _dynamicLv = br.ReadInt32();
        _exp.value = br.ReadDouble();
        _maxLevel.value = br.ReadDouble();
        _expRangeList.Clear();
        // Reads max level + 1 thresholds, relying on Count being max level + 1 when saved, which
        // reset and setExpRange(list) keep.
        for (int i = 0; i <= (int)_maxLevel.value; ++i)
        {
            _expRangeList.Add(br.ReadInt32());
        }
        _maxExp.value = _expRangeList[_staticLv];

        // Re-runs rollover and clamping so the loaded experience and _level agree with the loaded
        // thresholds.
        _updateValues();

        return true;
    }

    protected override void xml_onSave(XmlTextWriter xWriter)
    {
        // One element named after the attribute, with one "range" child per threshold.
        xWriter.WriteStartElement(_name);
        xWriter.WriteAttributeString("static", _staticLv.ToString());
        xWriter.WriteAttributeString("dynamic", _dynamicLv.ToString());
        xWriter.WriteAttributeString("exp", _exp.value.ToString());
        xWriter.WriteAttributeString("maxLv", _maxLevel.value.ToString());
        foreach (int value in _expRangeList)
        {
            xWriter.WriteElementString("range", value.ToString());
        }
        xWriter.WriteEndElement();
    }

    protected override bool xml_onLoad(XmlReader xReader)
    {
        // Advances past any non-element nodes to the element written by xml_onSave.
        do
        {
            xReader.Read();
        } while (xReader.NodeType != XmlNodeType.Element);

        _staticLv = int.Parse(xReader.GetAttribute("static"));
        _dynamicLv = int.Parse(xReader.GetAttribute("dynamic"));
        _exp.value = double.Parse(xReader.GetAttribute("exp"));
        _maxLevel.value = double.Parse(xReader.GetAttribute("maxLv"));
        _expRangeList.Clear();
        for (int i = 0; i <= (int)_maxLevel.value; ++i)
        {
            // The first pass must move from the parent element to its first child; later,
            // ReadElementString leaves the reader after the end tag, which may be whitespace or
            // already the next element, so it only advances when not on an element.
            if (i == 0 || xReader.NodeType != XmlNodeType.Element)
            {
                do
                {
                    xReader.Read();
                } while (xReader.NodeType != XmlNodeType.Element);
            }

            _expRangeList.Add(int.Parse(xReader.ReadElementString()));
        }

        _maxExp.value = _expRangeList[_staticLv];

        _updateValues();

        return true;
    }
#endregion

#region func

    public bool setLevel(int intVal)
    {
        // Experience is cleared first, so a level set this way always starts with zero progress.
        _exp.value = 0;
        
        int oldLv = _staticLv;
        // Out-of-range levels are clamped by _reviseLv, e.g. 10 with four thresholds becomes 3.
        _staticLv = intVal;
        _reviseLv();
        _maxExp.value = _expRangeList[_staticLv];
        
        // Both the event and the return value reflect the static level only; the dynamic bonus
        // plays no part.
        if (_staticLv != oldLv)
        {
            if (onLevelChangedEvent != null)
            {
                onLevelChangedEvent(oldLv, _staticLv);
            }
            
            return true;

        }
        return false;

    }

    public bool addExp(int value)
    {
        // Zero returns false and raises no events.
        if (value == 0)
        {
            return false;
        }

        int oldLv = _staticLv;
        double oldExp = _exp.value;
        _exp.value += value;
        // With [100,200,300], level 0 and 50 exp, adding 300 gives 350: 350-100 moves to level 1
        // with 250, 250-200 moves to level 2 with 50.
        _updateValues();

        if (value > 0 && onExpAddedEvent != null)
        {
            onExpAddedEvent(value);
        }

        bool isLevelChanged = !(_staticLv == oldLv);
        // Experience can stay unchanged despite a nonzero amount, e.g. at the top level it is
        // clamped back to one below the cap.
        bool isExpChanged = (oldExp != _exp.value) || isLevelChanged;

        if (isExpChanged && onExpChangedEvent != null)
        {
            onExpChangedEvent(value);
        }

        if(isLevelChanged && onLevelChangedEvent != null)
        {
            onLevelChangedEvent(oldLv, _staticLv);
        }

        return isExpChanged;
    }

    public bool addExpWithLvLimit(int value, int LvLimit)
    {
        // Lifetime experience, using the static level, so a temporary bonus does not change this total.
        int gross = getGrossExp(_staticLv) + exp;
        // Upward case: cap the total so the level never leaves LvLimit; LvLimit must be a valid
        // index into the thresholds.
        if (value > 0)
        {
            // Last experience point inside LvLimit: with [100,200,300] and limit 1, 100+200-1 =
            // 299; from level 0 with 50 exp, adding 1000 is cut to 249, ending at level 1 with
            // 199.
            int target = getGrossExp(LvLimit) + _expRangeList[LvLimit] - 1;
            if (gross >= target)
            {
                return false;
            }
            else if (gross + value > target)
            {
                value = target - gross;
            }
        }
        else
        {
            // Zero or negative case: floor the total at the start of LvLimit, e.g. limit 1 floors
            // at 100, so from 250 a change of -500 becomes -150.
            int target = getGrossExp(LvLimit);
            if (gross <= target)
            {
                return false;
            }
            else if (gross + value < target)
            {
                value = target - gross;
            }
        }

        return addExp(value);
    }

    public void setExpRange(int idx, int range)
    {
        // Rollover is re-evaluated against the new threshold, so lowering it can raise the level.
        _expRangeList[idx] = range;
        _updateValues();
    }

    public void setExpRange(List<int> list)
    {
        // Stores the caller's list itself, not a copy, so the caller's later edits apply here;
        // _initExpRangeList is untouched, so reset restores the configured thresholds.
        _expRangeList = list;
        _maxLevel.value = _expRangeList.Count - 1;
        _reviseLv();
        _updateValues();
    }

    public bool addExpRange(int idx, int add)
    {
        // Always returns true; rollover is re-evaluated against the changed threshold.
        _expRangeList[idx] += add;
        _updateValues();
        return true;
    }

    public bool addDynamicLevel(int add, FunctionEntry buf = null)
    {
        // Only _level is recomputed; experience and the static level are unaffected.
        _dynamicLv += add;
        _reviseLv();

        if (buf != null)
        {
            // Gives buf an AddLevelBuf entry whose value is the negation of this change.
            ValueArgs v = new ValueArgs();
            v.value = -add;
            buf.set(createIndexNode(), _funcDict[NAME_FUNC_AddLevelBuf], v, string.Empty);
        }
        return true;
    }

    void _updateValues()
    {
        // Order matters: _reviseExp can move _staticLv, and _reviseLv then clamps it and
        // recomputes _level from it.
        _reviseExp();
        _reviseLv();
    }

    void _reviseExp()
    {
        _maxExp.value = _expRangeList[_staticLv];
        // 修正exp
        if (_exp.value >= _maxExp.value && _staticLv < _expRangeList.Count - 1)
        {
            for (int i = _staticLv + 1; i < _expRangeList.Count; ++i)
            {
                if (_exp.value >= _maxExp.value)
                {
                    _exp.value -= _maxExp.value;
                    _maxExp.value = _expRangeList[i];
                    _staticLv = i;
                }
                else
                {
                    break;
                }
            }
        }
        else if (_exp.value < 0 && _staticLv > 0)
        {
            for (int i = _staticLv - 1; i >= 0; --i)
            {
                if (_exp.value < 0)
                {
                    _maxExp.value = _expRangeList[i];
                    _exp.value += _maxExp.value;
                    _staticLv = i;
                }
                else
                {
                    break;
                }
            }

        }

        // Final clamp: at the top level experience is held one below the threshold (300 caps at
        // 299), and at level 0 negative experience floors to 0.
        if (_exp.value >= _maxExp.value)
        {
            _exp.value = _maxExp.value - 1;
        }
        else if(_exp.value < 0)
            _exp.value = 0;
    }

    void _reviseLv()
    {
        // Keeps the static level a valid index into the thresholds.
        if (_staticLv >= _expRangeList.Count)
        {
            _staticLv = _expRangeList.Count - 1;
        }
        else if (_staticLv < 0)
        {
            _staticLv = 0;
        }

        // Example: static 2, dynamic 5, max level 3 gives 3; dynamic -5 gives 0.
        _level.value = _staticLv + _dynamicLv;
        if (_level.value >= _maxLevel.value)
        {
            _level.value = _maxLevel.value;
        }
        else if (_level.value < 0)
        {
            _level.value = 0;
        }
    }

    bool _setLevel(int lv)
    {
        return setLevel(lv);
    }
    /// <summary>
    /// Builds on the static level, not the effective one, and clears experience through setLevel.
    /// </summary>
    bool _addLevel(int add)
    {
        return setLevel(_staticLv + add);
    }
    bool _minusLevel(int val)
    {
        return setLevel(_staticLv - val);
    }

    /// <summary>
    /// Goes through addExp, so the subtraction can roll down across levels.
    /// </summary>
    bool _minusExp(int val)
    {
        return addExp(-val);
    }
#endregion

}
