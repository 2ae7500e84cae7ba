/*
 * Defines a game event's serializable data. An EventData record holds descriptive fields, one
 * EventTriggerCondition and a list of EventResult entries, and each result carries condition and
 * function entries. EventData exposes its fields through IEditableData and runs keyword searches
 * over its id, text, conditions and functions. Each class writes itself to a BinaryWriter and
 * rebuilds from a BinaryReader in one fixed field order, with every list stored as an Int32 count
 * followed by its items, so a class's Read and Write must change together. EventResult also checks
 * its conditions and runs its functions at play time, and TimeRange derives a span in minutes.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using GameLogic;
/// <summary>
/// Some fields are not part of the binary layout: authorId, tag, tagList and probability. Read
/// never touches them, so after Read they keep their initializer values or whatever the instance
/// already held.
/// </summary>
[Serializable]
public class EventData : BinaryData, IEditableData
{
    /// <summary>
    /// 唯一索引
    /// </summary>
    public int index;
    /// <summary>
    /// 事件id，如001-0001-0001
    /// </summary>
    public string id = string.Empty;
    /// <summary>
    /// 事件名
    /// </summary>
    public string name = string.Empty;
    /// <summary>
    /// 事件在库中的内部索引
    /// </summary>
    public int insideId;
    /// <summary>
    /// 作者id
    /// </summary>
    public string authorId = string.Empty;
    /// <summary>
    /// 作者姓名
    /// </summary>
    public string authorName = string.Empty;
    /// <summary>
    /// 事件分类
    /// </summary>
    public string classType = string.Empty;
    /// <summary>
    /// 事件说明
    /// </summary>
    public string story = string.Empty;
    /// <summary>
    /// 标记编号
    /// </summary>
    public string tag = string.Empty;
    /// <summary>
    /// 标记编号列表 ( 为了提取方便 )
    /// </summary>
    public List<string> tagList = new List<string>();
    /// <summary>
    /// 事件检测方式
    /// </summary>
    public EventCheckType checkType = EventCheckType.Minute;
    /// <summary>
    /// 事件最大发生次数
    /// </summary>
    public int maxCount = 0;
    /// <summary>
    /// 事件的触发条件
    /// </summary>
    public EventTriggerCondition triggerCond = new EventTriggerCondition();
    /// <summary>
    /// 优先级
    /// </summary>
    public int priority;
    /// <summary>
    /// 权重
    /// </summary>
    public int weight;
    /// <summary>
    /// 权重单位  (执行权重时会乘以该单位 )
    /// </summary>
    public int weightUnit;
    /// <summary>
    /// 是否可以修订
    /// </summary>
    public bool canRevise;
    /// <summary>
    /// 是否可以扩展
    /// </summary>
    public bool canExtend;
    /// <summary>
    /// 是否可以查询
    /// </summary>
    public bool canQuery;
    /// <summary>
    /// 发生概率
    /// </summary>
    public double probability;
    /// <summary>
    /// 事件的结果或者效果表
    /// </summary>
    public List<EventResult> resultList = new List<EventResult>();
    /// <summary>
    /// 事件结果的显示方式
    /// </summary>
    public EventResultShowType resultType;
    /// <summary>
    /// 隐藏默认的显示方式
    /// </summary>
    public bool hideDefultResult;
    /// <summary>
    /// 除了标准定义的字段外的信息存储
    /// </summary>
    public string extend = string.Empty;

    #region interface IEditableData 实现

    /// <summary>
    /// The setters write straight through to the fields. DataName, DataAuthorId, DataTag and
    /// DataTagList have no setter, so those values change only through the public fields.
    /// </summary>
    public int DataIndex
    {
        get { return index; }
        set { index = value; }
    }

    public string DataId
    {
        get { return id; }
        set { id = value; }
    }

    public string DataName
    {
        get { return name; }
    }

    public int DataInsideId
    {
        get { return insideId; }
        set { insideId = value; }
    }

    public string DataAuthorId
    {
        get { return authorId; }
    }

    public string DataAuthorName
    {
        get { return authorName; }
    }

    public string DataTag
    {
        get { return tag; }
    }

    public List<string> DataTagList
    {
        get { return tagList; }
    }

    /// <summary>
    /// This query has no empty-keyword shortcut, but string.Contains with an empty keyword still
    /// returns true. A null keyword throws.
    /// </summary>
    public bool DataQueryTag(string keyword)
    {
        return tag.Contains(keyword);
    }

    public bool DataQueryTitle(string keyword)
    {
        // An empty keyword matches every event, so an empty search filter lists all of them.
        // Otherwise the checks stop at the first hit, testing id, then author name, then name.
        if (keyword == string.Empty)
        {
            return true;
        }

        if (id.Contains(keyword))
        {
            return true;
        }

        if (authorName.Contains(keyword))
        {
            return true;
        }

        if (name.Contains(keyword))
        {
            return true;
        }

        return false;
    }

    public bool DataQueryMethod(string keyword)
    {
        if (keyword == string.Empty)
        {
            return true;
        }

        // Trigger condition sets are searched first, then each result's conditions and functions.
        // The first entry whose paths or name contains the keyword returns true.
        foreach (ConditionSet condSet in triggerCond.condSetList)
        {
            foreach (ConditionEntry cond in condSet.condList)
            {
                if (cond.paths.Contains(keyword) || cond.condName.Contains(keyword))
                {
                    return true;
                }
            }
        }

        foreach (EventResult result in resultList)
        {
            foreach (ConditionEntry cond in result.condList)
            {
                if (cond.paths.Contains(keyword) || cond.condName.Contains(keyword))
                {
                    return true;
                }
            }

            foreach (FunctionEntry func in result.funcList)
            {
                if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool DataQueryText(string keyword)
    {
        if (keyword == string.Empty)
        {
            return true;
        }

        // The event story is matched first, then any result's name or display text.
        if (story.Contains(keyword))
        {
            return true;
        }

        foreach (EventResult result in resultList)
        {
            if (result.name.Contains(keyword) || result.text.Contains(keyword))
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Binary IO

    /// <summary>
    /// Fields are read in exactly the order Write emits them. Results are appended to resultList
    /// and triggerCond appends to its own lists, so Read expects a freshly constructed instance. On
    /// a reused one, the old entries stay in front of the new ones.
    /// </summary>
    public override BinaryData Read(BinaryReader br)
    {
        index = br.ReadInt32();
        id = br.ReadString();
        insideId = br.ReadInt32();
        name = br.ReadString();
        authorName = br.ReadString();
        classType = br.ReadString();
        story = br.ReadString();
        checkType = (EventCheckType)br.ReadInt32();
        maxCount = br.ReadInt32();
        // The trigger condition's whole nested layout sits in the middle of this record, so any
        // change to EventTriggerCondition's format shifts every field after it.
        triggerCond.Read(br);
        priority = br.ReadInt32();
        weight = br.ReadInt32();
        weightUnit = br.ReadInt32();
        canRevise = br.ReadBoolean();
        canExtend = br.ReadBoolean(); ;
        canQuery = br.ReadBoolean();
        resultType = (EventResultShowType)br.ReadInt32();
        hideDefultResult = br.ReadBoolean();
        // The result count comes first, and that many EventResult records follow. Each is built
        // fresh and fills itself from the stream.
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            resultList.Add(new EventResult().Read(br));
        }
        extend = br.ReadString();
        return this;
    }

    public override void Write(BinaryWriter bw)
    {
        bw.Write(index);
        bw.Write(id);
        bw.Write(insideId);
        bw.Write(name);
        bw.Write(authorName);
        bw.Write(classType);
        bw.Write(story);
        bw.Write((int)checkType);
        bw.Write(maxCount);
        triggerCond.Write(bw);
        bw.Write(priority);
        bw.Write(weight);
        bw.Write(weightUnit);
        bw.Write(canRevise);
        bw.Write(canExtend);
        bw.Write(canQuery);
        bw.Write((int)resultType);
        bw.Write(hideDefultResult);
        // The count is written before the items so Read knows how many EventResult records to
        // construct.
        bw.Write(resultList.Count);
        foreach (EventResult res in resultList)
        {
            res.Write(bw);
        }
        bw.Write(extend);
    }

    /// <summary>
    /// This joins id and name with a slash. For example, id "001-0001-0001" and name "A" give
    /// "001-0001-0001/A".
    /// </summary>
    public override string readTag
    {
        get
        {
            return id + "/" + name;
        }
    }

    #endregion
}
/// <summary>
/// An age interval stored as two Int32s, from then to. Nothing checks that from is not greater than
/// to.
/// </summary>
[Serializable]
public class AgeRange
{
    public int from;
    public int to;

    public AgeRange()
    {

    }

    public AgeRange(int f, int t)
    {
        from = f;
        to = t;
    }

    public AgeRange Read(BinaryReader br)
    {
        from = br.ReadInt32();
        to = br.ReadInt32();
        return this;
    }

    public void Write(BinaryWriter wr)
    {
        wr.Write(from);
        wr.Write(to);
    }
}
/// <summary>
/// Holds an event's trigger filters as lists of scenes, age ranges, seasons, time ranges and
/// condition sets. Each list is serialized as a count followed by its items, in that fixed order.
/// </summary>
[Serializable]
public class EventTriggerCondition
{
    public List<int> sceneList = new List<int>();
    public List<AgeRange> ageRangeList = new List<AgeRange>();
    public List<int> seasonList = new List<int>();
    public List<TimeRange> timeList = new List<TimeRange>();
    public List<ConditionSet> condSetList = new List<ConditionSet>();
    /// <summary>
    /// 事件触发条件集间的逻辑关系
    /// 为False时来计算，触发条件和
    /// 为True时表示为主次关系来计算
    /// </summary>
    public bool isMainSubCondtionSet = false;
    /// <summary>
    /// 扩充方式的条件
    /// </summary>
    public string extend = string.Empty;
    public EventTriggerCondition()
    {

    }
    /// <summary>
    /// Read consumes the five count-prefixed lists in the same order Write produces them, and it
    /// appends to the existing lists.
    /// </summary>
    public void Read(BinaryReader br)
    {
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            sceneList.Add(br.ReadInt32());
        }
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            ageRangeList.Add(new AgeRange().Read(br));
        }
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            seasonList.Add(br.ReadInt32());
        }
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            timeList.Add(new TimeRange().Read(br));
        }
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            condSetList.Add(new ConditionSet().Read(br));
        }
        // The flag and the extend string come after all five lists in the stream.
        isMainSubCondtionSet = br.ReadBoolean();
        extend = br.ReadString();
    }
    public void Write(BinaryWriter bw)
    {
        bw.Write(sceneList.Count);
        foreach (int scene in sceneList)
        {
            bw.Write(scene);
        }
        bw.Write(ageRangeList.Count);
        foreach (AgeRange age in ageRangeList)
        {
            age.Write(bw);
        }
        bw.Write(seasonList.Count);
        foreach (int season in seasonList)
        {
            bw.Write(season);
        }
        bw.Write(timeList.Count);
        foreach (TimeRange time in timeList)
        {
            time.Write(bw);
        }
        bw.Write(condSetList.Count);
        foreach (ConditionSet cond in condSetList)
        {
            cond.Write(bw);
        }
        bw.Write(isMainSubCondtionSet);
        bw.Write(extend);
    }
}
/// <summary>
/// One outcome of an event, with its own conditions, functions and display text. eventName is not
/// part of the binary layout.
/// </summary>
[Serializable]
public class EventResult
{
    /// <summary>
    /// 结果的次序索引，在事件编辑时生成，用来显示在结果列表上。
    /// </summary>
    public int idx;
    public string name = string.Empty;
    public string author = string.Empty;
    public string text = string.Empty;
    public List<string> funcDescList = new List<string>();
    public List<ConditionEntry> condList = new List<ConditionEntry>();
    public List<FunctionEntry> funcList = new List<FunctionEntry>();
    public string extend = string.Empty;
    /// <summary>
    /// 所属事件的名称，手动设置
    /// </summary>
    public string eventName = string.Empty;

    public EventResult()
    {

    }

    /// <summary>
    /// Appends each function's non-empty description to funcDescList without clearing it first.
    /// Read already loads funcDescList, so calling this after Read, or calling it twice, repeats
    /// entries.
    /// </summary>
    public void buildFuncDesc()
    {
        foreach (FunctionEntry fe in funcList)
        {
            if (fe.funcData.desc != string.Empty)
            {
                funcDescList.Add(fe.funcData.desc);
            }
        }
    }

    public void doFunctions(ref List<string> descList)
    {
        foreach (FunctionEntry fe in funcList)
        {
            // Every function is run, whatever earlier ones returned. The return value only decides
            // whether its description is reported, together with a non-null descList and showDesc.
            bool ret = fe.operate(1, 0);
            if (descList != null && fe.showDesc && ret)
            {
                descList.Add(fe.desc);
            }
        }
    }

    public bool checkConditions(ref List<string> descList)
    {
        // Every condition is evaluated with no early exit, so descList gets one line per
        // condition. The result is true only if none fail.
        bool isSatisfied = true;
        if (condList.Count == 0)
        {
            if (descList != null)
            {
                // An empty condition list counts as satisfied and reports the single line "无条件".
                descList.Add("无条件");
            }
        }
        else
        {
            foreach (ConditionEntry ce in condList)
            {
                if (ce.check(0))
                {
                    if (descList != null)
                    {
                        // Passed conditions are wrapped in Unity rich-text green. A condition with
                        // showDesc false shows the fixed text "隐藏条件" instead of its own
                        // description.
                        descList.Add("<color=green>" + (ce.showDesc ? ce.desc : "隐藏条件") + "</color>");
                    }
                }
                else
                {
                    // For example, with two conditions where the first passes and the second
                    // fails, descList gets a green line and then a red line, and the method
                    // returns false.
                    isSatisfied = false;
                    if (descList != null)
                    {
                        descList.Add("<color=red>" + (ce.showDesc ? ce.desc : "隐藏条件") + "</color>");
                    }
                }
            }
        }

        return isSatisfied;
    }

    /// <summary>
    /// Lists are appended to in stream order: function descriptions, then conditions, then
    /// functions. ConditionEntry and FunctionEntry each build their own instance from the reader.
    /// </summary>
    public EventResult Read(BinaryReader br)
    {
        idx = br.ReadInt32();
        name = br.ReadString();
        author = br.ReadString();
        text = br.ReadString();
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            funcDescList.Add(br.ReadString());
        }
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            condList.Add(ConditionEntry.Read(br));
        }
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; i++)
        {
            funcList.Add(FunctionEntry.Read(br));
        }
        extend = br.ReadString();
        return this;
    }

    public void Write(BinaryWriter bw)
    {
        bw.Write(idx);
        bw.Write(name);
        bw.Write(author);
        bw.Write(text);
        bw.Write(funcDescList.Count);
        foreach (string desc in funcDescList)
        {
            bw.Write(desc);
        }
        bw.Write(condList.Count);
        foreach (ConditionEntry ce in condList)
        {
            ce.Write(bw);
        }
        bw.Write(funcList.Count);
        foreach (FunctionEntry fe in funcList)
        {
            fe.Write(bw);
        }
        bw.Write(extend);
    }
}
/// <summary>
/// A clock interval given in hours and minutes. Its length is never stored. It is recomputed
/// whenever the endpoints are set by the constructor or by Read.
/// </summary>
[Serializable]
public class TimeRange
{
    private int _fromHour;
    private int _fromMinute;
    private int _toHour;
    private int _toMinute;
    private int _length;

    public TimeRange() { }

    public TimeRange(int fH, int fM, int tH, int tM)
    {
        // Out-of-range values are only logged and are still stored. Negative values are not
        // checked at all.
        if (fH > 23 || fM > 59 || tH > 23 || tM > 59)
        {
            Debug.LogError("时间值越界!");
        }
        _fromHour = fH;
        _fromMinute = fM;
        _toHour = tH;
        _toMinute = tM;
        _updateLength();
    }

    public int fromHour
    {
        get { return _fromHour; }
    }

    public int fromMinute
    {
        get { return _fromMinute; }
    }

    public int toHour
    {
        get { return _toHour; }
    }

    public int toMinute
    {
        get { return _toMinute; }
    }

    public int timeLength
    {
        get { return _length; }
    }

    /// <summary>
    /// Gives the minutes from start to end, wrapping past midnight. For example, 22:30 to 01:15
    /// gives fv=1350 and tv=75, so the length is -1275+1440=165. Equal endpoints give 0, not a full
    /// day.
    /// </summary>
    private void _updateLength()
    {
        int fv = _fromHour * 60 + _fromMinute;
        int tv = _toHour * 60 + _toMinute;
        _length = tv - fv;
        if (_length < 0)
        {
            _length += (24 * 60);
        }
    }

    /// <summary>
    /// Only the four endpoints are in the stream, so the length must be recomputed here.
    /// </summary>
    public TimeRange Read(BinaryReader br)
    {
        _fromHour = br.ReadInt32();
        _fromMinute = br.ReadInt32();
        _toHour = br.ReadInt32();
        _toMinute = br.ReadInt32();
        _updateLength();
        return this;
    }

    public void Write(BinaryWriter bw)
    {
        bw.Write(_fromHour);
        bw.Write(_fromMinute);
        bw.Write(_toHour);
        bw.Write(_toMinute);
    }
}
