/*
 * Holds one feature definition and turns it to and from a binary stream. Write puts the header
 * fields and the tag list first, then each level's record; Read takes everything back in that same
 * sequence. Each level's record is the level key, then its item effects, then its craft effects,
 * then a counted list of action effects. Every nested FunctionSet and ConditionSet writes and
 * reads its own part inline. The IEditableData members expose the same fields to a search or edit
 * list and match keywords with plain substring tests.
 */
using System.Collections.Generic;
using System.IO;
using GameLogic;

/// <summary>
/// A feature (trait) definition. Each level in featureInfoLevelDict says what the feature does
/// to an item (ItemFeature), to a craft that uses the item (MakeFeature) and to actions done with
/// it (ActionFeature). The first level stored is the default level.
/// Write and Read must list the same fields in the same order.
/// </summary>
public class FeatureData : BinaryData, IEditableData
{
    /// <summary>
    /// 物品特性：addCostRate and addLifeTime are percentages.
    /// </summary>
    public class ItemFeature
    {
        public double addCost;
        public double addCostRate;
        public double addDurability;
        public double addLifeTime;
        /// <summary>
        /// Starts empty rather than null, because BinaryWriter.Write(string) throws on null, so a
        /// feature with no buff can still be written.
        /// </summary>
        public string addBuffId = string.Empty;

        /// <summary>
        /// Four doubles, then a length-prefixed string; Read takes them back in exactly this
        /// sequence.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(addCost);
            bw.Write(addCostRate);
            bw.Write(addDurability);
            bw.Write(addLifeTime);
            bw.Write(addBuffId);
        }

        /// <summary>
        /// Fills this instance and returns it, so the caller can read into a field's existing
        /// object. A stream that ends early throws EndOfStreamException.
        /// </summary>
        public ItemFeature Read(BinaryReader br)
        {
            addCost = br.ReadDouble();
            addCostRate = br.ReadDouble();
            addDurability = br.ReadDouble();
            addLifeTime = br.ReadDouble();
            addBuffId = br.ReadString();
            return this;
        }
    }

    /// <summary>
    /// 制造特性：addConsumeDurability and addMakeTime are percentages; needSkillDict adds to the
    /// skill levels a craft needs; addFeatureId (level addFeatureLv, 0 = this level) is given to
    /// the made item.
    /// </summary>
    public class MakeFeature
    {
        public double addConsumeDurability;
        public double addMakeTime;
        public double addQualityRate;
        /// <summary>
        /// Keyed by skill id. On disk it is a count followed by key/value pairs, in the
        /// dictionary's enumeration order.
        /// </summary>
        public Dictionary<string, int> needSkillDict = new Dictionary<string, int>();
        public string addFeatureId = string.Empty;
        public int addFeatureLv;
        public FunctionSet funcSet_cycle = new FunctionSet();
        public FunctionSet funcSet_end = new FunctionSet();
        public FunctionSet funcReviseSet = new FunctionSet();

        public void Write(BinaryWriter bw)
        {
            bw.Write(addConsumeDurability);
            bw.Write(addMakeTime);
            bw.Write(addQualityRate);
            // The count goes first so that Read knows how many pairs follow. For example, two
            // skills write 2, then name, level, name, level.
            bw.Write(needSkillDict.Count);
            foreach (var kv in needSkillDict)
            {
                bw.Write(kv.Key);
                bw.Write(kv.Value);
            }
            bw.Write(addFeatureId);
            bw.Write(addFeatureLv);
            // The three function sets follow in cycle, end, revise order. Each set writes itself,
            // so the record's length depends on their contents.
            funcSet_cycle.Write(bw);
            funcSet_end.Write(bw);
            funcReviseSet.Write(bw);
        }

        public MakeFeature Read(BinaryReader br)
        {
            addConsumeDurability = br.ReadDouble();
            addMakeTime = br.ReadDouble();
            addQualityRate = br.ReadDouble();
            int cnt = br.ReadInt32();
            for (int i = 0; i < cnt; ++i)
                needSkillDict[br.ReadString()] = br.ReadInt32();
            addFeatureId = br.ReadString();
            addFeatureLv = br.ReadInt32();
            funcSet_cycle.Read(br);
            funcSet_end.Read(br);
            funcReviseSet.Read(br);
            return this;
        }
    }

    /// <summary>
    /// 行为特性：applies to actions of the classes in actClassIdList (empty = all) while condMixSet
    /// holds. condReviseSet is added to the action's conditions; funcSet_buf runs at the start and
    /// is undone at the end, funcSet_cycle on each cycle, funcSet_end at the end; funcRevisSet
    /// scales the action's own effects.
    /// </summary>
    public class ActionFeature
    {
        /// <summary>
        /// Written as a count followed by each class id.
        /// </summary>
        public List<int> actClassIdList = new List<int>();
        public ConditionMixSet condMixSet = new ConditionMixSet();
        public ConditionSet condReviseSet = new ConditionSet();
        public FunctionSet funcSet_buf = new FunctionSet();
        public FunctionSet funcSet_cycle = new FunctionSet();
        public FunctionSet funcSet_end = new FunctionSet();
        public FunctionSet funcRevisSet = new FunctionSet();

        public void Write(BinaryWriter bw)
        {
            bw.Write(actClassIdList.Count);
            foreach (int classId in actClassIdList)
                bw.Write(classId);
            condMixSet.Write(bw);
            condReviseSet.Write(bw);
            funcSet_buf.Write(bw);
            funcSet_cycle.Write(bw);
            funcSet_end.Write(bw);
            funcRevisSet.Write(bw);
        }

        public ActionFeature Read(BinaryReader br)
        {
            int cnt = br.ReadInt32();
            // Appends, so ids already in the list stay. FeatureData.Read always reads into a new
            // ActionFeature.
            for (int i = 0; i < cnt; ++i)
                actClassIdList.Add(br.ReadInt32());
            condMixSet.Read(br);
            condReviseSet.Read(br);
            funcSet_buf.Read(br);
            funcSet_cycle.Read(br);
            funcSet_end.Read(br);
            funcRevisSet.Read(br);
            return this;
        }
    }

    /// <summary>
    /// 某一等级的特性内容
    /// </summary>
    public class FeatureInfo
    {
        public ItemFeature itemFeature = new ItemFeature();
        public MakeFeature makeFeature = new MakeFeature();
        /// <summary>
        /// A level can hold zero or more action effects, and each one keeps its own class filter
        /// and conditions.
        /// </summary>
        public List<ActionFeature> actFeatureList = new List<ActionFeature>();
    }

    public int index;
    public string id = string.Empty;
    public int insideId;
    public string authorId = string.Empty;
    public string authorName = string.Empty;
    public string name = string.Empty;
    public bool canQuery;
    public List<string> tagList = new List<string>();
    public string desc = string.Empty;
    public string affix = string.Empty;
    public string className_main = string.Empty;
    public string className_sub = string.Empty;
    public bool negative;
    /// <summary>
    /// Keyed by level number. Read rebuilds it entry by entry, in the sequence the entries appear
    /// in the stream.
    /// </summary>
    public Dictionary<int, FeatureInfo> featureInfoLevelDict = new Dictionary<int, FeatureInfo>();

    #region IEditableData 实现
    /// <summary>
    /// The IEditableData members map straight onto the fields. DataName, DataAuthorId and
    /// DataAuthorName have no setter, so those are changed through the fields themselves.
    /// </summary>
    public int DataIndex { get { return index; } set { index = value; } }
    public string DataId { get { return id; } set { id = value; } }
    public string DataName { get { return name; } }
    public int DataInsideId { get { return insideId; } set { insideId = value; } }
    public string DataAuthorId { get { return authorId; } }
    public string DataAuthorName { get { return authorName; } }
    /// <summary>
    /// Joins the tags with commas; for example, tags a and b give "a,b", and an empty list gives an
    /// empty string.
    /// </summary>
    public string DataTag { get { return string.Join(",", tagList); } }
    public List<string> DataTagList { get { return tagList; } }
    public bool DataQueryTag(string keyword)
    {
        // A substring test on the joined text, so a keyword can match across two tags (for example
        // "a,b"). An empty keyword matches every feature.
        return DataTag.Contains(keyword);
    }
    public bool DataQueryTitle(string keyword)
    {
        // An empty keyword matches everything. Otherwise id, author name and name are each tested
        // with a case-sensitive ordinal Contains.
        if (keyword == string.Empty) return true;
        return id.Contains(keyword) || authorName.Contains(keyword) || name.Contains(keyword);
    }
    /// <summary>
    /// Searches the function paths and names of every level's effects.
    /// </summary>
    public bool DataQueryMethod(string keyword)
    {
        if (keyword == string.Empty) return true;
        // Only craft and action effects are searched, because ItemFeature holds no function sets.
        foreach (var info in featureInfoLevelDict.Values)
        {
            // Gathers the three craft sets, then the four sets of each action effect, into one
            // list to scan.
            var sets = new List<FunctionSet> { info.makeFeature.funcSet_cycle, info.makeFeature.funcSet_end, info.makeFeature.funcReviseSet };
            foreach (var af in info.actFeatureList)
                sets.AddRange(new FunctionSet[] { af.funcSet_buf, af.funcSet_cycle, af.funcSet_end, af.funcRevisSet });
            foreach (var set in sets)
            {
                foreach (var func in set.funcList)
                {
                    // The first match in any level ends the search.
                    if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                        return true;
                }
            }
        }
        // Reached when there are no levels or nothing matched.
        return false;
    }
    public bool DataQueryText(string keyword)
    {
        if (keyword == string.Empty) return true;
        // An empty keyword matches everything; otherwise only the description is searched.
        return desc.Contains(keyword);
    }
    #endregion

    public override string readTag
    {
        // Joins id and name with a slash; for example, id f01 and name Sharp give "f01/Sharp".
        get { return id + "/" + name; }
    }

    public override void Write(BinaryWriter bw)
    {
        bw.Write(index);
        bw.Write(id);
        bw.Write(insideId);
        bw.Write(authorId);
        bw.Write(authorName);
        bw.Write(name);
        bw.Write(canQuery);
        // The tag list goes out as a count followed by each string.
        bw.Write(tagList.Count);
        foreach (var tag in tagList)
            bw.Write(tag);
        bw.Write(desc);
        bw.Write(affix);
        bw.Write(className_main);
        bw.Write(className_sub);
        bw.Write(negative);
        // Each level writes its key, its item effects, its craft effects, and then the count and
        // entries of its action effects.
        bw.Write(featureInfoLevelDict.Count);
        foreach (var kv in featureInfoLevelDict)
        {
            bw.Write(kv.Key);
            kv.Value.itemFeature.Write(bw);
            kv.Value.makeFeature.Write(bw);
            bw.Write(kv.Value.actFeatureList.Count);
            foreach (var af in kv.Value.actFeatureList)
                af.Write(bw);
        }
    }

    /// <summary>
    /// Lists are appended to, so read into a fresh object. Levels keep their stored order.
    /// </summary>
    public override BinaryData Read(BinaryReader br)
    {
        index = br.ReadInt32();
        id = br.ReadString();
        insideId = br.ReadInt32();
        authorId = br.ReadString();
        authorName = br.ReadString();
        name = br.ReadString();
        canQuery = br.ReadBoolean();
        // cnt is reused below for the level count.
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
            tagList.Add(br.ReadString());
        desc = br.ReadString();
        affix = br.ReadString();
        className_main = br.ReadString();
        className_sub = br.ReadString();
        negative = br.ReadBoolean();
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
        {
            int lv = br.ReadInt32();
            // Each level gets a fresh FeatureInfo, so its nested readers start from empty
            // collections.
            FeatureInfo info = new FeatureInfo();
            info.itemFeature.Read(br);
            info.makeFeature.Read(br);
            int afCnt = br.ReadInt32();
            for (int j = 0; j < afCnt; ++j)
                info.actFeatureList.Add(new ActionFeature().Read(br));
            // A level number repeated in the stream replaces the earlier entry.
            featureInfoLevelDict[lv] = info;
        }
        // Returns this, so the call can follow new FeatureData() directly.
        return this;
    }
}
