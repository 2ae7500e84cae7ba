/*
 * Keeps a Player's live buffs in three views: a list in insertion order, a map from data id to
 * buff, and groups by data classId. Buffs register and unregister themselves through addBuff and
 * removeBuff. Each change is reported to the player through onBuffUpdate, and class groups are
 * created on first use and dropped when empty, with virtual hooks for subclasses. Time updates are
 * forwarded to every buff, and the whole set can be saved to XML grouped by class and rebuilt from
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public class BuffController
{
    protected Player m_character;
    protected List<Buff> m_buffList = new List<Buff>();
    /// <summary>
    /// Keyed by BuffData id; a second buff with the same id replaces the map entry, while the list
    /// keeps both.
    /// </summary>
    protected Dictionary<string, Buff> m_buffDict = new Dictionary<string, Buff>();
    protected Dictionary<int, List<Buff>> m_buffClass = new Dictionary<int, List<Buff>>();

	//! 初始化
	public BuffController(Player character) 
	{
		m_character = character;
	}

    public virtual Dictionary<int, List<Buff>> buffClassDist
    {
        get { return m_buffClass; }
    }

    public virtual Buff[] buffs
    {
        get { return m_buffList.ToArray(); }
    }

    public bool haveBuffClass(int classId)
    {
        return m_buffClass.ContainsKey(classId);
    }

	/// <summary>
	/// Drops all three views without calling onRemove on any buff, then notifies the player with a
	/// null buff.
	/// </summary>
	public void clear()
	{
        m_buffList.Clear();
        m_buffDict.Clear();
        m_buffClass.Clear();
        _onClear();
        m_character.onBuffUpdate(null, false);
	}

    protected virtual void _onGameTimeUpdate(float deltaTime) { }
    protected virtual void _onMinuteUpdate(int addMinute) { }
    protected virtual void _onDayUpdate(int addDay) { }
    protected virtual void _onYearUpdate(int addYear) { }
    protected virtual void _onClear()
    {
    }


    public void onGameTimeUpdate(float deltaTime)
    {
        // Walks backwards because a buff may remove itself from m_buffList during its update;
        // removing index i shifts only later entries, which have already been visited.
        for (int idx = m_buffList.Count - 1; idx >= 0; --idx)
            m_buffList[idx].onGameTimeUpdate(deltaTime);
        _onGameTimeUpdate(deltaTime);
    }

    public void onMinuteUpdate(int addMinute)
    {
        for (int i = m_buffList.Count - 1; i >= 0; --i)
            m_buffList[i].onMinuteUpdate(addMinute);
        _onMinuteUpdate(addMinute);
    }

    public void onDayUpdate(int addDay)
    {
        for (int i = m_buffList.Count - 1; i >= 0; --i)
            m_buffList[i].onDayUpdate(addDay);
        _onDayUpdate(addDay);
    }

    public void onYearUpdate(int addYear)
    {
        for (int i = m_buffList.Count - 1; i >= 0; --i)
            m_buffList[i].onYearUpdate(addYear);
        _onYearUpdate(addYear);
    }

    protected virtual void _onBuffClassCreate(int classId)
    {
    }

    protected virtual void _onBuffClassRemoved(int classId)
    {
    }

    public void addBuff(Buff buff)
    {
        _addBuff(buff);
    }

    public void removeBuff(Buff buff)
    {
        _removeBuff(buff);
    }

    ////BuffController
    //*****************************************

    public int getBuffCount(string buffId)
    {
        if (!m_buffDict.ContainsKey(buffId))
            return 0;
        return m_buffDict[buffId].count;
    }

    /// <summary>
    /// Linear search by display name; returns the first match in list order, or null.
    /// </summary>
    public Buff findBuffByName(string name)
    {
        foreach (Buff buff in m_buffList)
        {
            if (buff.buffData.name == name)
                return buff;
        }
        return null;
    }

    public Buff findBuff(string buffId)
    {
        Buff buff = null;
        m_buffDict.TryGetValue(buffId, out buff);
        return buff;
    }

    /// <summary>
    /// Returns true and notifies the player only when the visibility actually changes; unknown ids
    /// return false.
    /// </summary>
    public bool setBuffVisible(string buffId, bool visible)
    {
        if (!m_buffDict.ContainsKey(buffId))
            return false;
        Buff buff = m_buffDict[buffId];
        if (buff.visible != visible)
        {
            buff.visible = visible;
            m_character.onBuffUpdate(buff, false);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Registers even when a buff with the same id already exists. The class hook runs only for the
    /// first buff of a class, before that buff is added.
    /// </summary>
    protected virtual void _addBuff(Buff buff)
    {
        m_buffList.Add(buff);
        m_buffDict[buff.buffData.id] = buff;

        if (!m_buffClass.ContainsKey(buff.buffData.classId))
        {
            m_buffClass[buff.buffData.classId] = new List<Buff>();
            _onBuffClassCreate(buff.buffData.classId);
        }
        m_buffClass[buff.buffData.classId].Add(buff);

        m_character.onBuffUpdate(buff, true);
    }

    /// <summary>
    /// count &lt;= 0 (the default -1) removes the buff entirely, as does any count that reaches its
    /// stacks, e.g. count 5 on 5 stacks. count 2 on 5 stacks calls add(-2), which leaves 3 and
    /// restarts the lifetime. Returns true only when the buff was removed.
    /// </summary>
    protected virtual bool _removeBuff(Buff buff, int count = -1)
    {
        if (count <= 0 || (buff.count - count) <= 0)
        {
            // onRemove runs first, so the buff releases its effects before it leaves the views.
            buff.onRemove();
            m_buffList.Remove(buff);
            m_buffDict.Remove(buff.buffData.id);
            m_buffClass[buff.buffData.classId].Remove(buff);

            if (m_buffClass[buff.buffData.classId].Count == 0)
            {
                m_buffClass.Remove(buff.buffData.classId);
                _onBuffClassRemoved(buff.buffData.classId);
            }

            m_character.onBuffUpdate(buff, false);
            return true;
        }
        else
        {
            buff.add(-count);
            return false;
        }
    }

    ////存档相关
    //*****************************************

    //////////二进制

    protected void binary_onSave(BinaryWriter bw)
    {
        // Writes the class count, then each class id with its buff count.
        bw.Write(m_buffClass.Count);
        foreach (var cls in m_buffClass)
        {
            bw.Write(cls.Key);
            bw.Write(cls.Value.Count);
            foreach (var buff in cls.Value)
            {
            }
        }
    }

    protected void binary_onLoad(BinaryReader br)
    {
    } 

    //////////XML

    public void xml_save(XmlTextWriter xWriter)
    {
        // Writes each class with its buff count, then its buffs; xml_load uses the num attributes
        // to know how many elements follow. Subclass data is appended by _onXmlSave.
        xWriter.WriteStartElement("buffClassList");
        xWriter.WriteAttributeString("num", m_buffClass.Count.ToString());
        foreach (int classId in m_buffClass.Keys)
        {
            xWriter.WriteStartElement("class");
            xWriter.WriteAttributeString("id", classId.ToString());
            xWriter.WriteAttributeString("num", m_buffClass[classId].Count.ToString());

            foreach (Buff buff in m_buffClass[classId])
            {
                buff.xml_save(xWriter);
            }

            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();

        _onXmlSave(xWriter);
    }

    public bool xml_load(XmlReader xReader)
    {
        // Skips whitespace and other nodes to the next element, which must be buffClassList.
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);
        if (xReader.Name != "buffClassList")
        {
            Debug.Log("load xml failed! :buffClassList");
            return false;
        }
        int count = System.Convert.ToInt32(xReader.GetAttribute("num"));
        for (int i = 0; i < count; ++i)
        {
            do
            {
                xReader.Read();
            }
            while (xReader.NodeType != XmlNodeType.Element);
            if (xReader.Name != "class")
            {
                Debug.Log("load xml failed! : buffClassList/class");
                return false;
            }
            int classId = System.Convert.ToInt32(xReader.GetAttribute("id"));
            // Class entries already present are overwritten. The buff list and dictionary are then
            // refilled from all the class groups below.
            m_buffClass[classId] = new List<Buff>();
            int buffCount = System.Convert.ToInt32(xReader.GetAttribute("num"));
            for (int j = 0; j < buffCount; ++j)
            {
                do
                {
                    xReader.Read();
                }
                while (xReader.NodeType != XmlNodeType.Element);
                if (xReader.Name != "buff")
                    return false;

                BuffData data = BuffFactory.instance.getBuffData(xReader.GetAttribute("id"));
                if (data == null) 	//有可能出现脚本里面找不到数据的情况发生，暂时不向上报异常
                    continue;

                // Built with onLoad true, so the constructor neither registers nor applies the
                // buff; it goes straight into its class group.
                Buff buff = new Buff(m_character, data, this, 1, true, true);
                buff.xml_load(xReader);
                m_buffClass[classId].Add(buff);
            }
        }

        // The list and map are rebuilt from the class groups, so list order follows the
        // dictionary's key enumeration. No onBuffUpdate or class hook runs during loading.
        m_buffList.Clear();
        m_buffDict.Clear();
        foreach (int classId in m_buffClass.Keys)
        {
            foreach (Buff buff in m_buffClass[classId])
            {
                m_buffList.Add(buff);
                m_buffDict[buff.buffData.id] = buff;
            }
        }

        // Subclass state is read last, matching where _onXmlSave wrote it.
        return _onXmlLoad(xReader);
    }

    protected virtual void _onXmlSave(XmlTextWriter xWriter)
    {       
    }
    protected virtual bool _onXmlLoad(XmlReader xReader)
    {
        return true;
    }
}
