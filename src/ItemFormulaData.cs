/*
 * Holds one crafting formula and its binary form: identity and search fields, make settings,
 * required skills, two lists of material slots, weighted results, the revise target, and two
 * effect lists. Each nested class writes and reads its own fields and returns itself from Read.
 * The material lists are nested: each list entry is one slot, and each slot is a dictionary of the
 * alternative items that can fill it, keyed by item id. MakeType and ReviseInfo.reviseType are
 * stored by enum name and parsed back, so renaming a member breaks older data. The IEditableData
 * members cover the editors' keyword searches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameLogic;

/// <summary>
/// A crafting formula. Each dictionary in mainConsumeItemList/subConsumeItemList is one material
/// slot, keyed by item id, that any one of its items fills. Make picks one of resultList_Item by
/// weight; Revise repairs the item named in resultList_reviseInfo.
/// Write and Read must list the same fields in the same order.
/// </summary>
public class ItemFormulaData : BinaryData, IEditableData
{
    /// <summary>
    /// Stored as its member name; Read parses that name back with Enum.Parse.
    /// </summary>
    public enum MakeType
    {
        Make,
        Revise,
        Cycle,
    }

    /// <summary>
    /// 技能需求：skillLevel is needed; levels above it up to makeQualityReviseMaxLevel add up to
    /// makeQualityRatio quality and take up to makeTimeRevise off the make time.
    /// </summary>
    public class SkillInfo
    {
        /// <summary>
        /// Fields are written and read in declaration order; the level values are whole numbers.
        /// </summary>
        public string skillName = string.Empty;
        public int skillLevel;
        public int makeQualityReviseMaxLevel;
        public int makeQualityRatio;
        public int makeTimeRevise;

        public void Write(BinaryWriter bw)
        {
            bw.Write(skillName);
            bw.Write(skillLevel);
            bw.Write(makeQualityReviseMaxLevel);
            bw.Write(makeQualityRatio);
            bw.Write(makeTimeRevise);
        }

        public SkillInfo Read(BinaryReader br)
        {
            skillName = br.ReadString();
            skillLevel = br.ReadInt32();
            makeQualityReviseMaxLevel = br.ReadInt32();
            makeQualityRatio = br.ReadInt32();
            makeTimeRevise = br.ReadInt32();
            return this;
        }
    }

    /// <summary>
    /// 消耗材料：an empty state accepts the item in any state.
    /// </summary>
    public class ConsumeItemInfo
    {
        /// <summary>
        /// itemId doubles as the slot dictionary's key on read, so two entries with the same id in
        /// one slot collapse into the later one.
        /// </summary>
        public string itemId = string.Empty;
        /// <summary>
        /// Matched against an item's state index name when a material is chosen; string.Empty
        /// accepts any state.
        /// </summary>
        public string state = string.Empty;
        public double durabilityLoss;

        public void Write(BinaryWriter bw)
        {
            bw.Write(itemId);
            bw.Write(state);
            bw.Write(durabilityLoss);
        }

        public ConsumeItemInfo Read(BinaryReader br)
        {
            itemId = br.ReadString();
            state = br.ReadString();
            durabilityLoss = br.ReadDouble();
            return this;
        }
    }

    /// <summary>
    /// One possible result of a Make. weight is relative to the other entries, so weights 3 and 1
    /// give the first result 3 times in 4.
    /// </summary>
    public class ResultItem
    {
        public string itemId = string.Empty;
        public int weight;
        public double usageRate;

        public void Write(BinaryWriter bw)
        {
            bw.Write(itemId);
            bw.Write(weight);
            bw.Write(usageRate);
        }

        public ResultItem Read(BinaryReader br)
        {
            itemId = br.ReadString();
            weight = br.ReadInt32();
            usageRate = br.ReadDouble();
            return this;
        }
    }

    public class ReviseInfo
    {
        public string itemId = string.Empty;
        public string state = string.Empty;
        /// <summary>
        /// Written as the member name of ItemData.LossValueType; Read parses it back.
        /// </summary>
        public ItemData.LossValueType reviseType;

        public void Write(BinaryWriter bw)
        {
            bw.Write(itemId);
            bw.Write(state);
            bw.Write(reviseType.ToString());
        }

        public ReviseInfo Read(BinaryReader br)
        {
            itemId = br.ReadString();
            state = br.ReadString();
            reviseType = (ItemData.LossValueType)Enum.Parse(typeof(ItemData.LossValueType), br.ReadString());
            return this;
        }
    }

    public int index;
    public string id = string.Empty;
    public int insideId;
    public string authorId = string.Empty;
    public string authorName = string.Empty;
    public string name = string.Empty;
    public string tag = string.Empty;
    public List<string> tagList = new List<string>();
    public bool canQuery;
    public string className = string.Empty;
    public string icon = string.Empty;
    public string zealName = string.Empty;
    public string zealKeyword = string.Empty;
    public double makeTime;
    public int fastestMakeTime;
    public bool onceMake;
    public MakeType makeType;
    public List<SkillInfo> skillInfoList = new List<SkillInfo>();
    /// <summary>
    /// An entry with two keys, for example, is one slot that either of those two items fills.
    /// </summary>
    public List<Dictionary<string, ConsumeItemInfo>> mainConsumeItemList = new List<Dictionary<string, ConsumeItemInfo>>();
    public List<Dictionary<string, ConsumeItemInfo>> subConsumeItemList = new List<Dictionary<string, ConsumeItemInfo>>();
    /// <summary>
    /// These fields are always written and read, whatever makeType is, so the stored layout does
    /// not depend on the formula's kind.
    /// </summary>
    public List<ResultItem> resultList_Item = new List<ResultItem>();
    public ReviseInfo resultList_reviseInfo = new ReviseInfo();
    public List<FunctionEntry> endEffects = new List<FunctionEntry>();
    public List<FunctionEntry> cycleEffects = new List<FunctionEntry>();

    #region IEditableData 实现
    public int DataIndex { get { return index; } set { index = value; } }
    public string DataId { get { return id; } set { id = value; } }
    public string DataName { get { return name; } }
    public int DataInsideId { get { return insideId; } set { insideId = value; } }
    public string DataAuthorId { get { return authorId; } }
    public string DataAuthorName { get { return authorName; } }
    public string DataTag { get { return tag; } }
    public List<string> DataTagList { get { return tagList; } }
    public bool DataQueryTag(string keyword)
    {
        return tag.Contains(keyword);
    }
    public bool DataQueryTitle(string keyword)
    {
        if (keyword == string.Empty) return true;
        // The title search matches a keyword found in any of id, authorName or name.
        return id.Contains(keyword) || authorName.Contains(keyword) || name.Contains(keyword);
    }
    /// <summary>
    /// Searches the function paths and names of the end and cycle effects.
    /// </summary>
    public bool DataQueryMethod(string keyword)
    {
        // Consume and result lists are not searched; only the effect functions are.
        if (keyword == string.Empty) return true;
        foreach (var func in endEffects)
        {
            if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                return true;
        }
        foreach (var func in cycleEffects)
        {
            if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                return true;
        }
        return false;
    }
    public bool DataQueryText(string keyword)
    {
        if (keyword == string.Empty) return true;
        // The text search uses className and the zeal fields, not the formula name.
        return className.Contains(keyword) || zealName.Contains(keyword) || zealKeyword.Contains(keyword);
    }
    #endregion

    public override string readTag
    {
        get { return id + "/" + name; }
    }

    private static void _writeConsumeList(BinaryWriter bw, List<Dictionary<string, ConsumeItemInfo>> list)
    {
        // Writes the slot count, then each slot's entry count and entries; keys are not written,
        // because Read takes them from each entry's itemId. One slot with two items writes 1, 2,
        // entry, entry.
        bw.Write(list.Count);
        foreach (var dict in list)
        {
            bw.Write(dict.Count);
            foreach (var info in dict.Values)
                info.Write(bw);
        }
    }

    private static void _readConsumeList(BinaryReader br, List<Dictionary<string, ConsumeItemInfo>> list)
    {
        // Appends the slots it reads to the given list, so that list should be empty beforehand.
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
        {
            var dict = new Dictionary<string, ConsumeItemInfo>();
            int infoCnt = br.ReadInt32();
            for (int j = 0; j < infoCnt; ++j)
            {
                ConsumeItemInfo info = new ConsumeItemInfo().Read(br);
                // Rebuilds the key from the entry, matching the key the slot used when it was
                // written, assuming key and itemId agree.
                dict[info.itemId] = info;
            }
            list.Add(dict);
        }
    }

    public override void Write(BinaryWriter bw)
    {
        bw.Write(index);
        bw.Write(id);
        bw.Write(insideId);
        bw.Write(authorId);
        bw.Write(authorName);
        bw.Write(name);
        bw.Write(tag);
        // tagList is not stored; only the tag string is.
        bw.Write(canQuery);
        bw.Write(className);
        bw.Write(icon);
        bw.Write(zealName);
        bw.Write(zealKeyword);
        bw.Write(makeTime);
        bw.Write(fastestMakeTime);
        bw.Write(onceMake);
        // Stored by name, so reordering the MakeType members does not change old data, but
        // renaming one does.
        bw.Write(makeType.ToString());
        bw.Write(skillInfoList.Count);
        foreach (var info in skillInfoList)
            info.Write(bw);
        // Main slots come before sub slots, and Read must follow the same order.
        _writeConsumeList(bw, mainConsumeItemList);
        _writeConsumeList(bw, subConsumeItemList);
        bw.Write(resultList_Item.Count);
        foreach (var item in resultList_Item)
            item.Write(bw);
        // The revise target is written even for Make and Cycle formulas, keeping the record length
        // independent of makeType.
        resultList_reviseInfo.Write(bw);
        bw.Write(endEffects.Count);
        foreach (var eff in endEffects)
            eff.Write(bw);
        bw.Write(cycleEffects.Count);
        foreach (var eff in cycleEffects)
            eff.Write(bw);
    }

    /// <summary>
    /// Lists are appended to, so read into a fresh object.
    /// </summary>
    public override BinaryData Read(BinaryReader br)
    {
        index = br.ReadInt32();
        id = br.ReadString();
        insideId = br.ReadInt32();
        authorId = br.ReadString();
        authorName = br.ReadString();
        name = br.ReadString();
        tag = br.ReadString();
        canQuery = br.ReadBoolean();
        className = br.ReadString();
        icon = br.ReadString();
        zealName = br.ReadString();
        zealKeyword = br.ReadString();
        makeTime = br.ReadDouble();
        fastestMakeTime = br.ReadInt32();
        onceMake = br.ReadBoolean();
        // Enum.Parse throws ArgumentException if the stored name is not a MakeType member.
        makeType = (MakeType)Enum.Parse(typeof(MakeType), br.ReadString());
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
            skillInfoList.Add(new SkillInfo().Read(br));
        _readConsumeList(br, mainConsumeItemList);
        _readConsumeList(br, subConsumeItemList);
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
            resultList_Item.Add(new ResultItem().Read(br));
        // ReviseInfo fills the existing object in place, so its return value is not needed here.
        resultList_reviseInfo.Read(br);
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
            endEffects.Add(FunctionEntry.Read(br));
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
            cycleEffects.Add(FunctionEntry.Read(br));
        return this;
    }
}
