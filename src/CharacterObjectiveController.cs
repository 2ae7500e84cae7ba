/*
 * Keeps a character's active objectives and exposes them to the game's logic system through static
 * condition and function tables keyed by display text. Each objective is indexed three ways at
 * once: by id, by class type and in one list. _addObjective and _remove keep those three in step
 * whenever a single entry changes. Time updates are forwarded to every objective, and an objective
 * reporting its end through its update event is removed. Additions, removals and changes are
 * announced through onUpdateEvent with a type code of 0, 1 or 2, and state is saved and loaded as
 * one objectiveClassList element holding one class element per class type.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using GameLogic;
/// <summary>
/// 角色目标数据控制本体
/// </summary>
public class CharacterObjectiveController : ILogicObject
{

    public event onObjectiveComplete onCompleteEvent;
    public event onObjectiveUncomplete onUncompleteEvent;
    /// <summary>
    /// Raised with 0 and the new objective's current step on add, 1 and the removed step on removal
    /// (or null after clear), and 2 when a change does not end the objective.
    /// </summary>
    public event onObjectiveListUpdate onUpdateEvent;


    #region logic conds and funcs

    //条件触发文本
    public const string NAME_COND_HaveClass = "持有目标大类";
    public const string NAME_COND_NotHaveClass = "未持有目标大类";
    public const string NAME_COND_Have = "持有目标";
    public const string NAME_COND_NotHave = "未持有目标";
    public const string NAME_COND_Complete = "目标完成";
    public const string NAME_COND_Lost = "目标失败";

    /// <summary>
    /// Shared by every instance and filled once in the static constructor, keyed by the NAME_COND_
    /// texts; the holding checks cast their target back to this class.
    /// </summary>
    public static Dictionary<string, ConditionData> _condDict;

    //方法
    public const string NAME_FUNC_Add = "添加目标";
    public const string NAME_FUNC_Remove = "移除目标";


    /// <summary>
    /// Both entries pass the string argument to addObjective or removeObjective and return its
    /// bool, so adding a held id or removing an absent one reports false.
    /// </summary>
    public static Dictionary<string, FunctionData> _funcDict;



    #endregion


    //存储目标 [目标名称:目标对象]
    private Dictionary<string, CharacterObjective> m_objectiveDict = new Dictionary<string, CharacterObjective>();
    //存储大类目标 [大类名:目标对象列表均为该大类目标]
    private Dictionary<string, List<CharacterObjective>> m_objectiveClassDict = new Dictionary<string, List<CharacterObjective>>();
    //存储所有目标列表
    private List<CharacterObjective> m_objectiveList = new List<CharacterObjective>();

    //获取存储目标的字典
    public Dictionary<string, CharacterObjective> objectiveDict
    {
        get
        { return m_objectiveDict; }
    }
    //获取大类目标列表
    public Dictionary<string, List<CharacterObjective>> objectiveClassDict
    {
        get
        { return m_objectiveClassDict; }
    }
    //获取所有目标列表
    public List<CharacterObjective> objectiveList
    {
        get
        { return m_objectiveList; }
    }


    //初始化条件与方法表
    static CharacterObjectiveController()
    {
        #region logic cond and func
        _condDict = new Dictionary<string, ConditionData>();
        _condDict.Add(NAME_COND_HaveClass, new ConditionData(NAME_COND_HaveClass, ValueArgs.Type.String, new List<ArgsInputType>
        {
            ArgsInputType.ObjectiveClass,
        }, (target, args) => { return (target as CharacterObjectiveController).m_objectiveClassDict.ContainsKey(args.str); }, "持有[0]类目标", false));
        _condDict.Add(NAME_COND_NotHaveClass, new ConditionData(NAME_COND_NotHaveClass, ValueArgs.Type.String, new List<ArgsInputType>
        {
            ArgsInputType.ObjectiveClass,
        }, (target, args) => { return !(target as CharacterObjectiveController).m_objectiveClassDict.ContainsKey(args.str); }, "未持有[0]类目标", false));
        _condDict.Add(NAME_COND_Have, new ConditionData(NAME_COND_Have, ValueArgs.Type.String, new List<ArgsInputType>
        {
            ArgsInputType.Objective,
        }, (target, args) => { return (target as CharacterObjectiveController).m_objectiveDict.ContainsKey(args.str); }, "持有目标[0]", false));
        _condDict.Add(NAME_COND_NotHave, new ConditionData(NAME_COND_NotHave, ValueArgs.Type.String, new List<ArgsInputType>
        {
            ArgsInputType.Objective,
        }, (target, args) => { return !(target as CharacterObjectiveController).m_objectiveDict.ContainsKey(args.str); }, "未持有目标[0]", false));
        _condDict.Add(NAME_COND_Complete, new ConditionData(NAME_COND_Complete, ValueArgs.Type.String, new List<ArgsInputType>
        {
            ArgsInputType.Objective,
        }, (target, args) => {
            // Ignores the target controller and reads the global player's objective flags, where 1
            // marks completion; an id with no flag counts as neither completed nor failed.
            Dictionary<string, int> dic = GameWorld.Player.flagData.objectiveFlag;
            return dic.ContainsKey(args.str) && dic[args.str] == 1;
        }, "目标[0]已完成", false));
        _condDict.Add(NAME_COND_Lost, new ConditionData(NAME_COND_Lost, ValueArgs.Type.String, new List<ArgsInputType>
        {
            ArgsInputType.Objective,
        }, (target, args) => {
            // Same lookup as the completion check, with -1 marking failure.
            Dictionary<string, int> dic = GameWorld.Player.flagData.objectiveFlag;
            return dic.ContainsKey(args.str) && dic[args.str] == -1;
        }, "目标[0]已失败", false));


        _funcDict = new Dictionary<string, FunctionData>();
        _funcDict.Add(NAME_FUNC_Add, new FunctionData(NAME_FUNC_Add, ValueArgs.Type.String, new List<ArgsInputType> { ArgsInputType.Objective }, (target, args, count, buf) => { return (target as CharacterObjectiveController).addObjective(args.str); }, "增加目标[0]", false));
        _funcDict.Add(NAME_FUNC_Remove, new FunctionData(NAME_FUNC_Remove, ValueArgs.Type.String, new List<ArgsInputType> { ArgsInputType.Objective }, (target, args, count, buf) => { return (target as CharacterObjectiveController).removeObjective(args.str); }, "移除目标[0]", false));

        #endregion


    }




    /// <summary>
    /// 清空所有数据
    /// </summary>
    public void clear()
    {
        // All three indexes are emptied, then type 1 is sent with a null objective in place of a
        // single removed one.
        m_objectiveDict.Clear();
        m_objectiveClassDict.Clear();
        m_objectiveList.Clear();
        if (onUpdateEvent != null)
        {
            onUpdateEvent(1, null);
        }
    }

    /// <summary>
    /// 游戏时间更新
    /// </summary>
    /// <param name="gameDeltaTime"></param>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        // Walks from the end so that if an objective's update ends it and, through
        // _onObjectiveUpdate and removeObjective, takes it out of this list, the indices not yet
        // visited stay valid.
        for (int i = m_objectiveList.Count - 1; i >= 0; i--)
        {
            m_objectiveList[i].onGameTimeUpdate(gameDeltaTime);
        }
    }
    /// <summary>
    /// 分钟级更新
    /// 在角色状态更新前执行
    /// </summary>
    /// <param name="addMinute"></param>
    public void onMinuteUpdate(int addMinute)
    {
        // Same reverse walk as onGameTimeUpdate, for minute ticks.
        for (int i = m_objectiveList.Count - 1; i >= 0; i--)
        {
            m_objectiveList[i].onMinuteUpdate(addMinute);
        }
    }

    /// <summary>
    /// 添加目标数据
    /// </summary>
    /// <param name="id"></param>
    public bool addObjective(string id)
    {
        //如果已有此目标id,返回false
        if (m_objectiveDict.ContainsKey(id))
        {
            return false;
        }
        // The definition is looked up by id; an unknown id is logged and rejected without changing
        // any state.
        ObjectiveData objectiveData = GameObjectiveFactory.instance.getObjectiveData(id);
        if (objectiveData == null)
        {
            Debug.LogWarning("Not found Objective Data! ID:" + id);
            return false;
        }

        // The new objective is registered in all indexes before listeners are told, so a handler
        // reading objectiveDict already finds it.
        CharacterObjective co = new CharacterObjective(objectiveData);
        _addObjective(co);

        if (onUpdateEvent != null)
        {
            onUpdateEvent(0,co.currentObjective);
        }

        return true;
    }
    /// <summary>
    /// 移除指定id的目标
    /// </summary>
    /// <param name="id"></param>
    public bool removeObjective(string id)
    {

        if (!m_objectiveDict.ContainsKey(id))
        {
            return false;
        }

        //事件通知
        ObjectiveData.Objective objective = m_objectiveDict[id].currentObjective;
        // The current step is captured before _remove so the type 1 event can still name the
        // objective after it has left the indexes.
        _remove(m_objectiveDict[id]);
        if (onUpdateEvent != null)
        {
            onUpdateEvent(1, objective);
        }

        return true;
    }

    //角色目标数据添加
    private void _addObjective(CharacterObjective co)
    {
        // Hooks the objective's three events to this controller's relays; _remove unhooks the same
        // three, so the two methods must stay paired.
        co.onCompleteEvent += _onObjectiveComplete;
        co.onUncompleteEvent += _onObjectiveUncomplete;
        co.onUpdateEvent += _onObjectiveUpdate;
        m_objectiveList.Add(co);
        // Dictionary.Add throws if the id is already present, so callers must check first, as
        // addObjective does.
        m_objectiveDict.Add(co.data.id, co);
        // A class list is created the first time an objective of that class arrives.
        if (!m_objectiveClassDict.ContainsKey(co.data.classType))
        {
            m_objectiveClassDict[co.data.classType] = new List<CharacterObjective>();
        }
        m_objectiveClassDict[co.data.classType].Add(co);
    }

    //角色目标数据移除
    private void _remove(CharacterObjective co)
    {
        co.onCompleteEvent -= _onObjectiveComplete;
        co.onUncompleteEvent -= _onObjectiveUncomplete;
        co.onUpdateEvent -= _onObjectiveUpdate;
        m_objectiveList.Remove(co);
        m_objectiveDict.Remove(co.data.id);
        // Dropping an emptied class list makes the class-held condition false once no objective of
        // that class remains.
        m_objectiveClassDict[co.data.classType].Remove(co);
        if (m_objectiveClassDict[co.data.classType].Count == 0)
        {
            m_objectiveClassDict.Remove(co.data.classType);
        }
    }


    //目标回调[目标完成]
    void _onObjectiveComplete(ObjectiveData.Objective current, List<string> effectDescList)
    {
        // Relays the objective's completion payload unchanged to outside listeners.
        if (onCompleteEvent != null)
        {
            onCompleteEvent(current, effectDescList);
        }
    }
    //目标回调[目标失败]
    void _onObjectiveUncomplete(ObjectiveData.Objective current, List<string> effectDescList)
    {
        if (onUncompleteEvent != null)
        {
            onUncompleteEvent(current, effectDescList);
        }
    }
    //目标回调[目标变化]
    void _onObjectiveUpdate(CharacterObjective co, bool isEnd)
    {
        //如果目标结束,则移除目标
        if (isEnd)
        {
            // An ended objective goes through removeObjective, so listeners get a type 1 event
            // instead of type 2.
            removeObjective(co.data.id);
        }else if (onUpdateEvent != null)
        {
            onUpdateEvent(2, co.currentObjective);
        }

    }

    //存储目标
    public void xml_save(XmlTextWriter xWriter)
    {
        // Writes one class element per class with its objective count, then each objective's own
        // XML; xml_load expects exactly this nesting and order.
        xWriter.WriteStartElement("objectiveClassList");
        xWriter.WriteAttributeString("num", m_objectiveClassDict.Count.ToString());

        foreach (string key in m_objectiveClassDict.Keys)
        {
            xWriter.WriteStartElement("class");
            xWriter.WriteAttributeString("type", key);
            xWriter.WriteAttributeString("num", m_objectiveClassDict[key].Count.ToString());

            foreach (CharacterObjective value in m_objectiveClassDict[key])
            {
                value.xml_save(xWriter);
            }
            xWriter.WriteEndElement();
        }

        xWriter.WriteEndElement();
    }
    //读取目标
    public bool xml_load(XmlReader xReader)
    {
        // Indexes are reset first, so a failed load leaves the controller empty rather than
        // holding old objectives; no update events are sent while loading.
        m_objectiveDict.Clear();
        m_objectiveClassDict.Clear();
        m_objectiveList.Clear();

        Func.xmlReadToNextElement(xReader);
        if (xReader.Name != "objectiveClassList")
        {
            Debug.Log("load xml failed! :objectiveClassList");
            return false;
        }

        // The num attributes drive the loops; a missing attribute converts to 0 and reads nothing.
        int count = System.Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < count; i++)
        {
            //读取列表元素信息
            do
            {
                // Skips whitespace and end tags, including the previous class's closing tag, until
                // the next element start.
                xReader.Read();
            } while (xReader.NodeType != XmlNodeType.Element);

            if (xReader.Name != "class")
            {
                Debug.Log("load xml failed! : objectiveClassList/class");
                return false;
            }

            string current = xReader.GetAttribute("type");
            // The class list is created here and _addObjective appends to it; an objective whose
            // load fails is skipped, so the class may hold fewer than num entries, even none.
            m_objectiveClassDict[current] = new List<CharacterObjective>();
            int num = System.Convert.ToInt32(xReader.GetAttribute("num"));
            for (int j = 0; j < num; j++)
            {
                CharacterObjective co = new CharacterObjective();
                if (co.xml_load(xReader))
                {
                    _addObjective(co);
                }
            }
        }

        return true;
    }


    #region logicObject method  
    public string titleName
    {
        get { return "目标"; }
    }
    public IndexNode<ILogicObject> createIndexNode()
    {
        return new IndexNode<ILogicObject>(titleName, this);
    }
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
    #endregion

    public delegate void onObjectiveComplete(ObjectiveData.Objective current,List<string> effectDescList);
    public delegate void onObjectiveUncomplete(ObjectiveData.Objective current, List<string> effectDescList);
    public delegate void onObjectiveListUpdate(int type, ObjectiveData.Objective objt);

}
