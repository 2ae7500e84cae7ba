/*
 * Holds the definition of one buff type, read from and written to a binary stream field by field
 * and searchable through the IEditableData queries. Buff takes its stack cap, lifetime,
 * visibility, effect sets and say lines from it, and BuffController indexes buffs by its id and
 * groups them by classId.
 */
using System;
using System.Collections.Generic;

using GameLogic;

public class BuffData : BinaryData, IEditableData
{
    public int index;
    public string id = string.Empty;
    public int insideId;
    public string authorId = string.Empty;
    public string authorName = string.Empty;
    public string name = string.Empty;
    public string desc = string.Empty;
    public string tag = string.Empty;
    public int classId;
    public int level;
    /// <summary>
    /// Stack cap used by Buff.add: -1 means no cap, and 0 keeps the count at 1.
    /// </summary>
    public int maxCount;
    /// <summary>
    /// Lifetime in the minute ticks counted by Buff; 0 or less never expires.
    /// </summary>
    public int lifeTime;
    public bool canRevise;
    public bool canQuery;
    public bool visible;
    /// <summary>
    /// When set, all effect sets may be active together; otherwise only the first set whose
    /// condition holds is applied.
    /// </summary>
    public bool takeEffectMultiple;
    
    public List<string> tagList = new List<string>();
    public List<BuffEffectSet> effectSetList = new List<BuffEffectSet>();
    /// <summary>
    /// Timeout and remove sets are checked by Buff in order, and only the first whose condition
    /// holds runs.
    /// </summary>
    public List<ConditionFunctionSet> timeOutEffectList = new List<ConditionFunctionSet>();
    public List<ConditionFunctionSet> removeEffectSetList = new List<ConditionFunctionSet>();
    /// <summary>
    /// Lines the owner may say, separated by "||"; an empty string means the buff never speaks.
    /// </summary>
    public string word = string.Empty;
    public string extend = string.Empty;
	
	public BuffData()
	{
	}
    #region IEditableData 实现
	
	// Data
    public int DataIndex { get { return index; } set { index = value; } }
    public string DataId { get { return id; } set { id = value; } }
    public string DataName { get { return name; } }
    public int DataInsideId { get { return insideId; } set { insideId = value; } }
    public string DataAuthorId { get { return authorId; } }
    public string DataAuthorName { get { return authorName; } }
    public string DataTag { get { return tag; } }
    public List<string> DataTagList { get { return tagList; } }
    /// <summary>
    /// Case-sensitive ordinal substring test on the tag string.
    /// </summary>
    public bool DataQueryTag(string keyword)
    {
        return this.tag.Contains(keyword);
    }
    /// <summary>
    /// An empty keyword matches every entry; otherwise the id, author name or display name must
    /// contain it.
    /// </summary>
    public bool DataQueryTitle(string keyword)
    {
        if (keyword == string.Empty) return true;
        if (this.id.Contains(keyword)) return true;
        if (this.authorName.Contains(keyword)) return true;
        if (this.name.Contains(keyword)) return true;
        return false;
    }
    /// <summary>
    /// Matches the keyword against condition and function paths and names: in the effect sets
    /// (conditions, cycle and once lists), then in the timeout and remove sets. Returns true on the
    /// first hit.
    /// </summary>
    public bool DataQueryMethod(string keyword)
    {
        if (keyword == string.Empty) return true;
        foreach (var effs in this.effectSetList)
        {
            foreach (var cond in effs.condSet.condList)
            {
                if (cond.paths.Contains(keyword) || cond.condName.Contains(keyword))
                    return true;
            }
            foreach (var func in effs.funcList_cycle)
            {
                if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                    return true;
            }
            foreach (var func in effs.funcList_once)
            {
                if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                    return true;
            }
            
        }
        ////timeout && remove
        foreach (var effs in this.timeOutEffectList)
        {
            foreach (var cond in effs.condSet.condList)
            {
                if (cond.paths.Contains(keyword) || cond.condName.Contains(keyword))
                    return true;
            }
            foreach (var func in effs.funcList)
            {
                if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                    return true;
            }
        }
        foreach (var effs in this.removeEffectSetList)
        {
            foreach (var cond in effs.condSet.condList)
            {
                if (cond.paths.Contains(keyword) || cond.condName.Contains(keyword))
                    return true;
            }
            foreach (var func in effs.funcList)
            {
                if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                    return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Searches the description and the say lines.
    /// </summary>
    public bool DataQueryText(string keyword)
    {
        if (keyword == string.Empty) return true;
        if (this.desc.Contains(keyword)) return true;
        if (this.word.Contains(keyword)) return true;
        return false;
    }
    #endregion

    /// <summary>
    /// Label of the form id/name, e.g. id b1 and name Poison give b1/Poison.
    /// </summary>
    public override string readTag
    {
        get
        {
            return id + "/" + name;
        }
    }

    /// <summary>
    /// Reads fields in exactly the order Write emits them, so the two must change together. The
    /// lists are appended to, so reading twice into one instance doubles them. Returns this for
    /// chaining.
    /// </summary>
    public override BinaryData Read(System.IO.BinaryReader br)
    {
        this.index = br.ReadInt32();
        this.id = br.ReadString();
        this.insideId = br.ReadInt32();
        this.authorId = br.ReadString();
        this.authorName = br.ReadString();
        this.name = br.ReadString();
        this.desc = br.ReadString();
        this.tag = br.ReadString();
        this.classId = br.ReadInt32();
        this.level = br.ReadInt32();
        this.maxCount = br.ReadInt32();
        this.lifeTime = br.ReadInt32();
        this.canRevise = br.ReadBoolean();
        this.canQuery = br.ReadBoolean();
        this.visible = br.ReadBoolean();
        this.takeEffectMultiple = br.ReadBoolean();
        // Each list is prefixed by its Int32 count.
        var cnt = br.ReadInt32();
        for (var i = 0; i < cnt; ++i)
        {
            this.effectSetList.Add(new BuffEffectSet().Read(br));
        }
        cnt = br.ReadInt32();
        for (var i = 0; i < cnt; ++i)
        {
            this.timeOutEffectList.Add(new ConditionFunctionSet().Read(br));
        }
        cnt = br.ReadInt32();
        for (var i = 0; i < cnt; ++i)
        {
            this.removeEffectSetList.Add(new ConditionFunctionSet().Read(br));
        }
        this.word = br.ReadString();
        this.extend = br.ReadString();
		return this;
    }

    /// <summary>
    /// Mirror of Read, with the same field order and the same count prefixes.
    /// </summary>
    public override void Write(System.IO.BinaryWriter bw)
    {
        bw.Write(this.index);
        bw.Write(this.id);
        bw.Write(this.insideId);
        bw.Write(this.authorId);
        bw.Write(this.authorName);
        bw.Write(this.name);
        bw.Write(this.desc);
        bw.Write(this.tag);
        bw.Write(this.classId);
        bw.Write(this.level);
        bw.Write(this.maxCount);
        bw.Write(this.lifeTime);
        bw.Write(this.canRevise);
        bw.Write(this.canQuery);
        bw.Write(this.visible);
        bw.Write(this.takeEffectMultiple);
        bw.Write(this.effectSetList.Count);
        foreach (var data in this.effectSetList)
        {
            data.Write(bw);
        }
        bw.Write(this.timeOutEffectList.Count);
        foreach (var data in this.timeOutEffectList)
        {
            data.Write(bw);
        }
        bw.Write(this.removeEffectSetList.Count);
        foreach (var data in this.removeEffectSetList)
        {
            data.Write(bw);
        }
        bw.Write(this.word);
        bw.Write(this.extend);
    }

}
