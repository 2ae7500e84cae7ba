/*
 * Tracks skill levels and the attribute effects each level applies, and relays skill events to the
 * player. Each Skill wraps an AttributeLevel registered with LogicManager and keeps per-level data
 * whose function entries run with count 1 on entering a level and count -1 on leaving it.
 * SkillManager builds skills from the skill table, one row per level of a named skill, and looks
 * skills up by name or id. The call order is init, then onGameStart to subscribe to events, then
 * onTimeNodeChanged to turn gathered exp into decay, then onGameEnded to unsubscribe. Saving
 * stores gathered exp, visibility, effect results and level data for each skill.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;
using System.Linq;
using System.Xml;

public class Skill
{
    /// <summary>
    /// Per-level configuration of a skill; index k of the owning skill's list holds the data for
    /// level k.
    /// </summary>
    public class LevelSubData
    {
        public List<FunctionEntry> funcs;
        public int needExp;
        public int keepExp;
        public int decayExp;
        public string desc;
        public string icon;

        /// <summary>
        /// Runs each function with the given count into a new FunctionEntry and keeps only entries
        /// whose funcData got set. Level changes pass 1 for the new level and -1 for the old one.
        /// Returns null rather than an empty list when nothing was kept.
        /// </summary>
        public List<FunctionEntry> activate(int count = 1)
        {
            List<FunctionEntry> res = null;
            foreach (var func in funcs)
            {
                var ent = new FunctionEntry();
                func.operate(count, 0, ent);
                if (ent.funcData != null)
                {
                    if (res == null)
                        res = new List<FunctionEntry>();
                    res.Add(ent);
                }
            }
            return res;
        }
    }
    public class SkillChangeBuffer//技能等级变化
    {
        public Skill skill;
        public int oldLv;
        public int newLv;//等级变化从oldLv到newLv得到addExp的经验
        public int addExp;
        public SkillChangeBuffer(Skill sk, int oldLv, int newLv, int addExp)
        {
            skill = sk;
            this.oldLv = oldLv;
            this.newLv = newLv;
            this.addExp = addExp;
        }
    }
    public class EffectResult
    {
        public AttributeObject obj;//effect拥有者
        public double value;//effect数值
        public string desc;//effect描述
    }
    public delegate void onExpAdded(Skill sk, int add);//增加了add经验
    public delegate void onLevelDown(Skill sk, int oldLv, int newLv);
    public delegate void onLevelUp(Skill sk, int oldLv, int newLv);

    public event onLevelUp onLevelUpEvent;
    public event onLevelDown onLevelDownEvent;
    public event onExpAdded onExpAddedEvent;
    bool m_visible;//是否能被看到
    int m_skillId;//skill的id
    string m_name;//name
    AttributeLevel m_level = new AttributeLevel();//level，里面有exp和level数值
    List<LevelSubData> m_subDataList = new List<LevelSubData>();//每个level的信息
    int m_gatherExp;//每个循环中玩家收集到的exp
    List<EffectResult> m_effectList = new List<EffectResult>();//当前技能的effect
    SkillChangeBuffer m_changeBuffer;


    public bool visible { get { return m_visible; } set { m_visible = value; } }
    public AttributeObject attObj { get { return m_level; } }
    public int ID { get { return m_skillId; } }
    public string skillName { get { return m_name; } }
    public int level { get { return m_level.level; } }
    public int currentExp { get { return m_level.exp; } }
    public int nextMaxExp { get { return m_level.maxExp; } }
    public int gatherExp { get { return m_gatherExp; } }
    /// <summary>
    /// keepExp and subData index the list by the current level, so every reachable level needs a
    /// LevelSubData entry.
    /// </summary>
    public int keepExp { get { return m_subDataList[m_level.level].keepExp; } }
    public AttributeLevel levelObj { get { return m_level; } }
    public LevelSubData subData { get { return m_subDataList[m_level.level]; } }
    public List<EffectResult> effectResultList { get { return m_effectList; } }
    /// <summary>
    /// Read-once: returns the pending change and clears it, so a second read gives null until the
    /// next time node records a change.
    /// </summary>
    public SkillChangeBuffer changeBuffer { get { var tmp = m_changeBuffer; m_changeBuffer = null; return tmp; } }
  
    /// <summary>
    /// Registers the level object with LogicManager before running its data init. SkillManager
    /// calls this once per skill, after all of that skill's levels are added.
    /// </summary>
    public void init()
    {
        //注册数据对象
        var lMgr = LogicManager.instance;
        lMgr.registerLogicObject(m_level);
        m_level.onLogicDataInit(lMgr);
    }
    public void setName(string name)
    {
        m_name = name;
        m_level.setName(name);
    }
    public void setId(int id)
    {
        m_skillId = id;
    }
    /// <summary>
    /// Adds the next level. The exp threshold goes to the level object and the rest goes into
    /// m_subDataList at the same index, so calls must come in level order.
    /// </summary>
    public void addLevelSubData(List<FunctionEntry> methods, int needExp, int keepExp, int decayExp, string desc, string icon)
    {
        m_level.addLvConfig(needExp);

        var data = new LevelSubData();
        data.funcs = methods;
        data.needExp = needExp;
        data.keepExp = keepExp;
        data.decayExp = decayExp;
        data.desc = desc;
        data.icon = icon;
        m_subDataList.Add(data);
    }
    /// <summary>
    /// Clears effects, gathered exp and any pending change, and resets the level object; visibility
    /// is left as it was.
    /// </summary>
    public void reset()
    {
        m_effectList.Clear();
        m_level.reset();
        m_gatherExp = 0;
        m_changeBuffer = null;
    }
    /// <summary>
    /// On a new game the current level's functions run once, but their entries are not turned into
    /// an effect list, which is built only on a level change or a load. onGameEnded must remove
    /// these subscriptions before another start, or the handlers would run twice.
    /// </summary>
    public void onGameStart(bool isNewGame)
    {
        if (isNewGame)
            m_subDataList[m_level.level].activate();
        //注册等级事件
        m_level.onExpAddedEvent += _onExpAdded;
        m_level.onLevelChangedEvent += _onLevelChanged;
    }
    public void onGameEnded()
    {
        m_level.onLevelChangedEvent -= _onLevelChanged;
        m_level.onExpAddedEvent -= _onExpAdded;
    }
    /// <summary>
    /// Turns activated entries into display results whose value is the negated argument. For "按比增加"
    /// the value is minus the sum of base and buffer value times the argument, so base 100, buffer
    /// 20 and argument 0.1 give -12 and desc "-12". Positive values get a leading "+", and
    /// "级别范围临时增加" also puts the level index in front.
    /// </summary>
    void _buildEffectResult(List<FunctionEntry> funcs)
    {
        m_effectList.Clear();
        if (funcs == null) return;

        foreach (var func in funcs)
        {
            var res = new EffectResult();
            res.obj = func.target.obj as AttributeObject;
            if (func.funcData.name == "按比增加")
            {
                var obj = func.target.obj as AttributeValue;
                res.value = -(obj.baseValue + obj.bufferValue) * func.args.value;
                res.desc = res.value < 0 ? res.value.ToString() : "+" + res.value.ToString();
            }
            else if (func.funcData.name == "级别范围临时增加")
            {
                res.value = -func.args.value;
                res.desc = func.args.index.ToString() + "级范围" + (res.value < 0 ? res.value.ToString() : "+" + res.value.ToString());
            }
            else
            {
                res.value = -func.args.value;
                res.desc = res.value < 0 ? res.value.ToString() : "+" + res.value;
            }
            m_effectList.Add(res);
        }
    }
    /// <summary>
    /// Runs the old level's functions with count -1 and the new level's with count 1, then rebuilds
    /// the effect list from the new level. An increase raises the level-up event; any other change
    /// raises the level-down event.
    /// </summary>
    void _onLevelChanged(int oldLv, int newLv)
    {
        m_subDataList[oldLv].activate(-1);
        _buildEffectResult(m_subDataList[newLv].activate());
        if (newLv > oldLv)
        {
            if (onLevelUpEvent != null)
                onLevelUpEvent(this, oldLv, newLv);
        }
        else
        {
            if (onLevelDownEvent != null)
                onLevelDownEvent(this, oldLv, newLv);
        }
    }
    /// <summary>
    /// The first exp gained makes the skill visible from then on, and the gathered sum feeds the
    /// next onTimeNodeChanged.
    /// </summary>
    void _onExpAdded(int add)
    {
        if (!m_visible) m_visible = true;
        m_gatherExp += add;
        if (onExpAddedEvent != null)
            onExpAddedEvent(this, add);
    }
    public void onTimeNodeChanged(int count)
    //按照period和keepEXP将玩家本段时间内收集到的gatherExp转化为属性等级level和属性经验exp
    //处理keepExp导致的exp衰减，
    {
        var data = m_subDataList[m_level.level];
        if (data.keepExp > 0)
        {
            // c counts the nodes not covered by gathered exp. With keepExp 50, gathered 120 and
            // count 3, 120 / 50 is 2, so c is 1, and a decayExp of 10 gives -10 exp. A keepExp of
            // zero or less turns decay off.
            int c = count - m_gatherExp / data.keepExp;
            if (c > 0)
            {
                int addExp = -data.decayExp * c;
                int oldLv = m_level.level;
                m_level.addExp(addExp);
                int newLv = m_level.level;
                // Recorded even when the level stays the same; it is read and cleared through
                // changeBuffer.
                m_changeBuffer = new SkillChangeBuffer(this, oldLv, newLv, addExp);
            }
        }
        // Gathered exp resets at every node, whether or not decay applied.
        m_gatherExp = 0;
    }  
    /// <summary>
    /// Writes its attributes before the effectResult child element, as XmlTextWriter requires, then
    /// lets the level object append its own data.
    /// </summary>
    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteAttributeString("gatherExp", m_gatherExp.ToString());
        xWriter.WriteAttributeString("visible", m_visible.ToString());

        xWriter.WriteStartElement("effectResult");
        xWriter.WriteAttributeString("num", m_effectList.Count.ToString());
        foreach (var rs in m_effectList)
        {
            xWriter.WriteStartElement("item");

            // Effects are saved under their object's titleName, which xml_load uses as the key
            // into LogicManager.logicObjectDist.
            xWriter.WriteAttributeString("name", rs.obj.titleName);
            xWriter.WriteAttributeString("value", rs.value.ToString());
            xWriter.WriteAttributeString("desc", rs.desc);

            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        m_level.xml_save(xWriter);
    }
    public bool xml_load(XmlReader xReader)
    {
        m_gatherExp = System.Convert.ToInt32(xReader.GetAttribute("gatherExp"));
        m_visible = bool.Parse(xReader.GetAttribute("visible"));

        // Advances to the next element start, here effectResult; the loop below does the same for
        // each item.
        do xReader.Read(); while (xReader.NodeType != XmlNodeType.Element);
        int effectCnt = System.Convert.ToInt32(xReader.GetAttribute("num"));

        var dic = LogicManager.instance.logicObjectDist;
        for (int i = 0; i < effectCnt; ++i)
        {
            do xReader.Read(); while (xReader.NodeType != XmlNodeType.Element);

            var ef = new EffectResult();
            ef.obj = dic[xReader.GetAttribute("name")] as AttributeObject;
            ef.value = double.Parse(xReader.GetAttribute("value"));
            ef.desc = xReader.GetAttribute("desc");
            // Entries are appended to the existing list.
            m_effectList.Add(ef);
        }
        // The reader stands on the last item, or on effectResult when num is 0, when the level
        // object starts reading.
        m_level.xml_load(xReader);
        return true;
    }
}

public class SkillManager
{
    /// <summary>
    /// One skill's summed contribution to one attribute, as built by getSkillEffect.
    /// </summary>
    public class AttributeSkillEffect
    {
        public AttributeObject attObj;
        public Skill skill;
        public double value;
        public AttributeSkillEffect(AttributeObject obj, Skill sk, double val)
        {
            attObj = obj; skill = sk; value = val;
        }
    }
    /// <summary>
    /// Set once any skill gains exp, and saved and loaded with the skill list.
    /// </summary>
    bool m_visible;
    Dictionary<string, Skill> m_skillDict = new Dictionary<string, Skill>();
    Dictionary<int, Skill> m_skillIdxDict = new Dictionary<int, Skill>();
    Dictionary<string, bool> m_skillVisible = new Dictionary<string, bool>();

    public bool visible { get { return m_visible; } }
    public Dictionary<string, Skill> skillDict { get { return m_skillDict; } }

    /// <summary>
    /// Each table row is one level of the skill it names: the first row for a name creates the
    /// skill, and every row appends level data with up to three revise functions. Skills are
    /// initialised and reset only after all rows are read, so each level object has every
    /// threshold. Returns false when the table isn't loaded.
    /// </summary>
    public bool init(Player player)
    {
        var dic = TableDataManager<TBL_Skill>.instance.getTbls();
        if (dic == null)
            return false;
        foreach (var tbl in dic.Values)
        {
            if (!m_skillDict.ContainsKey(tbl.Name))
            {
                m_skillDict[tbl.Name] = new Skill();
                m_skillDict[tbl.Name].setName(tbl.Name);
                m_skillDict[tbl.Name].setId(tbl.SkillId);
                m_skillIdxDict[tbl.SkillId] = m_skillDict[tbl.Name];
            }

            var sk = m_skillDict[tbl.Name];

            var funcs = new List<FunctionEntry>();
            // A revise type of 0 or less marks an empty slot. _addMethodEntry drops a slot whose
            // attribute or method can't be resolved.
            if (tbl.ReviseType1 > 0) _addMethodEntry(ref funcs, tbl.ReviseType1, tbl.ReviseMode1, tbl.ReviseDesc1);
            if (tbl.ReviseType2 > 0) _addMethodEntry(ref funcs, tbl.ReviseType2, tbl.ReviseMode2, tbl.ReviseDesc2);
            if (tbl.ReviseType3 > 0) _addMethodEntry(ref funcs, tbl.ReviseType3, tbl.ReviseMode3, tbl.ReviseDesc3);
            sk.addLevelSubData(funcs, tbl.Exp, tbl.KeepExp, tbl.DecayExp, tbl.Desc, tbl.Icon);
        }
        foreach (var sk in m_skillDict.Values)
        {
            sk.init();
            sk.reset();
        }
        // Groups every skill's level object under one switch attribute, which is added to the
        // player's attribute dictionary.
        var attSwitch = new AttributeSwitch("全部技能");
        attSwitch.set(m_skillDict.Values.Select(v => v.attObj));
        player.attributeDict.Add(attSwitch.titleName, attSwitch);
        return true;
    }
    public void reset()
    {
        m_visible = false;
        foreach (var sk in m_skillDict.Values)
            sk.reset();
    }
    public Skill getSkill(int idx)
    {
        if (!m_skillIdxDict.ContainsKey(idx))
            return null;
        return m_skillIdxDict[idx];
    }
    public Skill getSkill(string name)
    {
        if (!m_skillDict.ContainsKey(name))
            return null;
        return m_skillDict[name];
    }
    /// <summary>
    /// Sums, per skill, the values of the effect results whose object is attObj by reference.
    /// Skills whose values sum to zero, such as 5 and -5, are left out.
    /// </summary>
    public List<AttributeSkillEffect> getSkillEffect(AttributeObject attObj)
    {
        var lst = new List<AttributeSkillEffect>();
        foreach (var sk in m_skillDict.Values)
        {
            double val = 0;
            foreach (var res in sk.effectResultList)
                if (res.obj == attObj)
                    val += res.value;
            if (val != 0)
                lst.Add(new AttributeSkillEffect(attObj, sk, val));
        }
        return lst;
    }

    //游戏流程相关
    public void onGameStart(bool isNewGame)
    {
        foreach (var sk in m_skillDict.Values)
        {
            sk.onGameStart(isNewGame);
            sk.onLevelUpEvent += _onSkillLevelUp;
            sk.onLevelDownEvent += _onSkillLevelDown;
            sk.onExpAddedEvent += _onSkillExpAdded;
        }
    }
    public void onGameEnded()
    {
        foreach (var sk in m_skillDict.Values)
        {
            sk.onExpAddedEvent -= _onSkillExpAdded;
            sk.onLevelUpEvent -= _onSkillLevelUp;
            sk.onLevelDownEvent -= _onSkillLevelDown;
            sk.onGameEnded();
        }
    }
    /// <summary>
    /// Each skill applies its decay and resets its gathered exp for this node.
    /// </summary>
    public void onTimeNodeChanged(int count)
    {
        foreach (var sk in m_skillDict.Values)
            sk.onTimeNodeChanged(count);
    }

    //事件处理
    void _onSkillLevelUp(Skill sk, int oldLv, int newLv)
    {
        GameWorld.Player._onSkillLevelUpgraded(sk, oldLv, newLv);
    }
    void _onSkillLevelDown(Skill sk, int oldLv, int newLv)
    {
        GameWorld.Player._onSkillLevelDown(sk, oldLv, newLv);
    }
    void _onSkillExpAdded(Skill sk, int add)
    {
        if (!m_visible)
            m_visible = true;
        GameWorld.Player._onSkillExpAdded(sk, add);
    }
    //为技能函数详细.
    bool _addMethodEntry(ref List<FunctionEntry> metList, int objEnum, int methodEnum, string args)
    {
        var player = GameWorldManager.instance.player;
        var obj = player.getAttributeByEnum(objEnum);
        if (obj == null)
            return false;
        var methodAlias = LogicObjectMethodEnum.getMethodNameByEnum(obj, methodEnum);
        if (methodAlias == null)
            return false;
        metList.Add(LogicManager.buildFunctionEntry(obj.titleName, methodAlias, args));
        return true;
    }

    //存档和读档
    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement("skillList");
        xWriter.WriteAttributeString("visible", m_visible.ToString());
        xWriter.WriteAttributeString("num", m_skillDict.Count.ToString());

        foreach (var sk in m_skillDict.Values)
        {
            xWriter.WriteStartElement("skill");
            xWriter.WriteAttributeString("name", sk.skillName);

            sk.xml_save(xWriter);
            xWriter.WriteEndElement();
        }

        xWriter.WriteEndElement();
    }
    /// <summary>
    /// Reads count skill elements and loads each into the skill with the saved name. A name that
    /// isn't in the table makes the dictionary indexer throw.
    /// </summary>
    public bool xml_load(XmlReader xReader)
    {
        do xReader.Read(); while (xReader.NodeType != XmlNodeType.Element);
        m_visible = bool.Parse(xReader.GetAttribute("visible"));
        int cnt = int.Parse(xReader.GetAttribute("num"));
        for (int i = 0; i < cnt; ++i)
        {
            do xReader.Read(); while (xReader.NodeType != XmlNodeType.Element);
            m_skillDict[xReader.GetAttribute("name")].xml_load(xReader);
        }
        return true;
    }
}
