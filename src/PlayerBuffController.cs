/*
 * Keeps a player's buffs and exposes them to a condition/function lookup system through two shared
 * static tables keyed by name; each entry's lambda casts its target to PlayerBuffController and
 * calls an instance method such as create, removeBuff or getBuffCount. Buffs from items are kept
 * apart in an ItemBuffController created in the constructor. The base class's game-time, minute,
 * day and year hooks and its XML save/load hooks all pass straight through to that item
 * controller. Adding a buff goes through create, which handles chance rolls, stacking on an
 * existing buff of the same id, and replacing buffs of the same class.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;
using System.Xml;
using GAF.Rush;

public class PlayerBuffController : BuffController, ILogicObject
{
    #region ILogicObject method

    public string titleName
    {
        get
        {
            return "Buff";
        }
    }

    /// <summary>
    /// Builds an index entry labelled with titleName that points back at this controller.
    /// </summary>
    public IndexNode<ILogicObject> createIndexNode()
    {
        return new IndexNode<ILogicObject>(titleName, this);
    }

    #endregion //ILogicObject method

    /// <summary>
    /// These strings are both the dictionary keys and the entry names passed to ConditionData, so a
    /// key and its entry's name always match.
    /// </summary>
    public const string NAME_COND_HaveClass = "持有Buff大类";
    public const string NAME_COND_BuffCountGreaterEqual = "Buff层数大于等于";
    public const string NAME_COND_BuffCountLessEqual = "Buff层数小于等于";
    public const string NAME_COND_BuffVisible = "Buff可见";

    public const string NAME_FUNC_AddBuffCount = "添加Buff";
    public const string NAME_FUNC_AddBuffRandom = "概率添加Buff";
    public const string NAME_FUNC_RemoveBuffCount = "移除Buff";
    public const string NAME_FUNC_RemoveBuffClass = "移除Buff大类";
    public const string NAME_FUNC_SetBuffVisible = "设置Buff可见";

    /// <summary>
    /// Shared by every instance; each lambda gets its controller only through the target argument,
    /// so a target that is not a PlayerBuffController makes the cast null.
    /// </summary>
    public static Dictionary<string, ConditionData> _condDict = new Dictionary<string, ConditionData>
    {
        {
            NAME_COND_HaveClass,
            new ConditionData
            (
                NAME_COND_HaveClass,
                ValueArgs.Type._INDEX,
                new List<ArgsInputType>{ArgsInputType.BuffClass},
                (target, args) => (target as PlayerBuffController).haveBuffClass(args.index),
                "拥有[0]类Buff"
            )
        },
        {
            NAME_COND_BuffCountGreaterEqual,
            new ConditionData
            (
                NAME_COND_BuffCountGreaterEqual,
                ValueArgs.Type._STRING_INT,
                new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.BuffCount},
                (target, args) => 
                {
                    // A stack count is compared to the argument's value; for example, a count of 3
                    // with value 2 passes here but fails the less-or-equal entry below.
                    int count = (target as PlayerBuffController).getBuffCount(args.str);
                    return count >= args.value;
                },
                "[0]Buff层数大于等于[1]"
            )
        },
        {
            NAME_COND_BuffCountLessEqual,
            new ConditionData
            (
                NAME_COND_BuffCountLessEqual,
                ValueArgs.Type._STRING_INT,
                new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.BuffCount},
                (target, args) => 
                {
                    int count = (target as PlayerBuffController).getBuffCount(args.str);
                    return count <= args.value;
                },
                "[0]Buff层数小于等于[1]"
            )
        },
        {
            NAME_COND_BuffVisible,
            new ConditionData
            (
                NAME_COND_BuffVisible,
                ValueArgs.Type._STRING_BOOL,
                new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.Bool},
                (target, args) => 
                {
                    // When the buff is absent the result is false even if the check asks for
                    // visible:false.
                    Buff buff = (target as PlayerBuffController).findBuff(args.str);
                    if (buff != null)
                        return buff.visible == args.boolean;
                    return false;
                },
                "[0]Buff可见:[1]"
            )
        }
    };

    /// <summary>
    /// Each lambda ignores its count and buf parameters and uses only the parsed args.
    /// </summary>
    public static Dictionary<string, FunctionData> _funcDict = new Dictionary<string, FunctionData>
    {
        {
            NAME_FUNC_AddBuffCount,
            new FunctionData
                (
                    NAME_FUNC_AddBuffCount,
                    ValueArgs.Type._STRING_INT,
                    new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.BuffCount},
                    (target, args, count, buf) => (target as PlayerBuffController).create(args.str, (int)args.value, 1),
                    "添加[1]层[0]Buff"
                )
        },
        {
            NAME_FUNC_AddBuffRandom,
            new FunctionData
                (
                    NAME_FUNC_AddBuffRandom,
                    ValueArgs.Type._STRING_INT,
                    new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.Ratio},
                    (target, args, count, buf) => (target as PlayerBuffController).create(args.str, 1, args.value/100),
                    "%[1]几率添加[0]Buff"
                )
        },
        {
            NAME_FUNC_RemoveBuffCount,
            new FunctionData
                (
                    NAME_FUNC_RemoveBuffCount,
                    ValueArgs.Type._STRING_INT_INT,
                    new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.BuffLevel, ArgsInputType.BuffCount},
                    (target, args, count, buf) => (target as PlayerBuffController).removeBuff(args.str, (int)args.valueList[0], (int)args.valueList[1]),
                    "移除[2]层[1]级[0]Buff"
                )
        },
        {
            NAME_FUNC_RemoveBuffClass,
            new FunctionData
                (
                    NAME_FUNC_RemoveBuffClass,
                    ValueArgs.Type._INT_INT_INT,
                    new List<ArgsInputType>{ArgsInputType.BuffClass, ArgsInputType.BuffLevel, ArgsInputType.BuffCount},
                    (target, args, count, buf) => (target as PlayerBuffController).removeBuffWithClass(args.index, (int)args.valueList[0], (int)args.valueList[1]),
                    "移除[2]层[1]级[0]类Buff"
                )
        },
        {
            NAME_FUNC_SetBuffVisible,
            new FunctionData
                (
                    NAME_FUNC_SetBuffVisible,
                    ValueArgs.Type._STRING_BOOL,
                    new List<ArgsInputType>{ArgsInputType.Buff, ArgsInputType.Bool},
                    (target, args, count, buf) => (target as PlayerBuffController).setBuffVisible(args.str, args.boolean),
                    "设置[0]Buff可见:[1]"
                )
        }
    };

    public Dictionary<string, ConditionData> conditionDict
    {
        get
        {
            return _condDict;
        }
    }

    public Dictionary<string, FunctionData> functionDict
    {
        get
        {
            return _funcDict;
        }
    }



    /// <summary>
    /// Item buffs live in this separate controller, and every time and save hook below is forwarded
    /// to it.
    /// </summary>
    private ItemBuffController m_itemBuffController;
    public ItemBuffController itemBuffController
    {
        get { return m_itemBuffController; }
    }

    public PlayerBuffController(Player owner)
        : base(owner)
    {
        m_itemBuffController = new ItemBuffController(owner);
    }

    /// <summary>
    /// Returns the item controller's result for adding the buff.
    /// </summary>
    public bool addItemBuff(string buffId)
    {
        return m_itemBuffController.addBuff(buffId);
    }

    public void removeItemBuff(string buffId)
    {
        m_itemBuffController.removeBuff(buffId);
    }

    private Dictionary<string, int> m_waitBuffBuffer = new Dictionary<string, int>();

    /// <summary>
    /// Instance-level generator used only by the chance roll in create.
    /// </summary>
    private System.Random _random = new System.Random();
    /// <summary>
    /// Returns false when the chance roll fails, the id has no BuffData, or a same-class buff of
    /// higher level is already held; otherwise it stacks onto or constructs a buff and returns
    /// true.
    /// </summary>
    public bool create(string buffId, int count, double probability = 1)
    {
        // Probability 1 or more skips the roll; with 0.3, a draw of 0.5 returns false and a draw
        // of 0.2 continues.
        if (probability < 1 && _random.NextDouble() >= probability)
            return false;

        BuffData data = BuffFactory.instance.getBuffData(buffId);
        if (data == null)
            return false;

        // An existing buff with the same id just gains stacks, so class and level rules are not
        // checked in this case.
        if (m_buffDict.ContainsKey(buffId))
        {
            m_buffDict[buffId].add(count);
        }
        else if (data.classId > 0 && m_buffClass.ContainsKey(data.classId))
        {
            //已有同类buff
            if (data.level < m_buffClass[data.classId][0].buffData.level)
                return false;

            //不低于现有Buff等级，替换
            removeBuffWithClass(data.classId, 999999, -1);
            // The new Buff is given this controller and is not stored here.
            Buff new_buff = new Buff(m_character, data, this, count, false);
        }
        else
        {
            Buff new_buff = new Buff(m_character, data, this, count, false);
        }
        return true;
    }

    /// <summary>
    /// Applies _removeBuff with count to every buff of the class whose level is at most level;
    /// returns true only when the class list is empty afterwards.
    /// </summary>
    public bool removeBuffWithClass(int classId, int level, int count)
    {
        if (!m_buffClass.ContainsKey(classId))
            return false;

        List<Buff> list = m_buffClass[classId];

        // Walking from the end keeps the remaining indices valid if _removeBuff takes entries out
        // of this same list.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            if (list[i].buffData.level <= level)
                _removeBuff(list[i], count);
        }

        if (list.Count == 0)
            return true;

        return false;
    }

    /// <summary>
    /// Removes nothing and returns false when the buff is missing or its level is above level;
    /// otherwise it returns the result of _removeBuff.
    /// </summary>
    public bool removeBuff(string buffId, int level, int count)
    {
        if (!m_buffDict.ContainsKey(buffId))
            return false;
        if (m_buffDict[buffId].buffData.level <= level)
            return _removeBuff(m_buffDict[buffId], count);

        return false;
    }

    /// <summary>
    /// Only the item controller is advanced here; the minute, day and year hooks below forward in
    /// the same way.
    /// </summary>
    protected override void _onGameTimeUpdate(float deltaTime)
    {
        m_itemBuffController.onGameTimeUpdate(deltaTime);
    }

    protected override void _onMinuteUpdate(int addMinute)
    {
        m_itemBuffController.onMinuteUpdate(addMinute);
    }

    protected override void _onDayUpdate(int addDay)
    {
        m_itemBuffController.onDayUpdate(addDay);
    }

    protected override void _onYearUpdate(int addYear)
    {
        m_itemBuffController.onYearUpdate(addYear);
    }

    //保存Buff数据
    protected override void _onXmlSave(XmlTextWriter xWriter)
    {
        //保存物品Buff数据
        xWriter.WriteStartElement("itemBuff");
        // Item buff data is written inside an itemBuff wrapper element.
        m_itemBuffController.xml_save(xWriter);
        xWriter.WriteEndElement();
    }

    //读取Buff信息
    protected override bool _onXmlLoad(XmlReader xReader)
    {
        // The reader is moved forward with xmlReadToNextElement before the item controller reads,
        // and the item controller's result becomes the load result.
        xReader.xmlReadToNextElement();
        return m_itemBuffController.xml_load(xReader);
    }
}
