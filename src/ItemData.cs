/*
 * Holds one item definition and its binary form, written by Write and read back by Read in one
 * fixed order: the top-level fields, then the state conditions, then each keyed state with its
 * action parts and feature lists. Each nested class has its own Write and a Read that returns the
 * object itself, so a list entry is built with new X().Read(br) in one expression. Enums are
 * stored by member name and parsed back with Enum.Parse, so renaming a member breaks reading data
 * written under the old name. The IEditableData members map onto the fields and give the editors'
 * keyword searches; an empty keyword matches in each of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameLogic;

/// <summary>
/// An item's definition, shared by every ItemGoods built from it. stateDict always holds a
/// "default" state; each StateCondition moves the item to another state (or "destroy") while its
/// durability, life time or usage rate lies in [minValue, maxValue).
/// Write and Read must list the same fields in the same order.
/// </summary>
public class ItemData : BinaryData, IEditableData
{
    /// <summary>
    /// Names the running value of an item that a StateCondition measures, and that ReviseInfo in
    /// ItemFormulaData restores; stored as text.
    /// </summary>
    public enum LossValueType
    {
        Durability,
        LifeTime,
        UsageRate,
    }

    /// <summary>
    /// 状态切换条件
    /// </summary>
    public class StateCondition
    {
        /// <summary>
        /// Written as its enum name; Read parses that name back and throws ArgumentException if the
        /// name is no longer a member.
        /// </summary>
        public LossValueType valueType;
        public double minValue;
        public double maxValue;
        /// <summary>
        /// String fields start as string.Empty because BinaryWriter.Write throws
        /// ArgumentNullException on a null string, so a freshly made object can be saved as it is.
        /// </summary>
        public string stateName = string.Empty;
        public string sayWord = string.Empty;

        public void Write(BinaryWriter bw)
        {
            bw.Write(valueType.ToString());
            bw.Write(minValue);
            bw.Write(maxValue);
            bw.Write(stateName);
            bw.Write(sayWord);
        }

        /// <summary>
        /// Fills this object and returns it, so callers can build and read in a single expression.
        /// </summary>
        public StateCondition Read(BinaryReader br)
        {
            valueType = (LossValueType)Enum.Parse(typeof(LossValueType), br.ReadString());
            minValue = br.ReadDouble();
            maxValue = br.ReadDouble();
            stateName = br.ReadString();
            sayWord = br.ReadString();
            return this;
        }
    }

    /// <summary>
    /// 特性部分：innateFeatureList0..5 are the innate feature ids for item level 0, 1-2, 3-4, 5-6,
    /// 7-8 and 9-10; randomFeatureList holds the ids random features are drawn from.
    /// </summary>
    public class FeaturePart
    {
        public List<string> innateFeatureList0 = new List<string>();
        public List<string> innateFeatureList1 = new List<string>();
        public List<string> innateFeatureList2 = new List<string>();
        public List<string> innateFeatureList3 = new List<string>();
        public List<string> innateFeatureList4 = new List<string>();
        public List<string> innateFeatureList5 = new List<string>();
        public List<string> randomFeatureList = new List<string>();

        /// <summary>
        /// Builds a new array on every get, always in the order innate 0 to 5 and then random.
        /// Write and Read both walk this array, so its order is the stored layout, and a new list
        /// must be added here for both at once.
        /// </summary>
        private List<string>[] lists
        {
            get { return new List<string>[] { innateFeatureList0, innateFeatureList1, innateFeatureList2, innateFeatureList3, innateFeatureList4, innateFeatureList5, randomFeatureList }; }
        }

        public void Write(BinaryWriter bw)
        {
            foreach (var list in lists)
            {
                // Each list is stored as its count and then its ids; for example, lists holding 2,
                // 0, 0, 0, 0, 0 and 1 ids write 2, id, id, five zeros, 1, id.
                bw.Write(list.Count);
                foreach (var id in list)
                    bw.Write(id);
            }
        }

        public FeaturePart Read(BinaryReader br)
        {
            // Read appends to the existing lists, so reading into a FeaturePart that already holds
            // ids keeps the old ones in front of the new ones.
            foreach (var list in lists)
            {
                int cnt = br.ReadInt32();
                for (int i = 0; i < cnt; ++i)
                    list.Add(br.ReadString());
            }
            return this;
        }
    }

    /// <summary>
    /// 行为部分：an action the item offers in one state, what each use and each finished use
    /// costs it, and what happens when its conditions fail (hardAct: the action goes on anyway
    /// and unusableEffect applies).
    /// </summary>
    public class ActionPart : GameLogic.IActionChecker
    {
        /// <summary>
        /// The losses and effects that apply in place of the normal ones when a hardAct action runs
        /// with its conditions failed.
        /// </summary>
        public class UnusableEffect
        {
            public double durabilityLoss;
            public double usageRateLoss;
            public List<FunctionEntry> actEffects = new List<FunctionEntry>();
        }

        public string actionId = string.Empty;
        public double durabilityLoss;
        public double usageRateLoss;
        public double endDurabilityLoss;
        public double endUsageRateLoss;
        public string word = string.Empty;
        public bool hardAct;
        public UnusableEffect unusableEffect = new UnusableEffect();
        public ConditionSet condSet = new ConditionSet();

        /// <summary>
        /// The IActionChecker timing members are constant for item parts: no delay, no end time,
        /// and the action is not stopped at its end.
        /// </summary>
        public double actDelayTime { get { return 0; } }
        public double actEndTime { get { return 0; } }
        public bool endStopAct { get { return false; } }
        /// <summary>
        /// These expose hardAct and word under the names the IActionChecker interface uses.
        /// </summary>
        public bool unusableHardAct { get { return hardAct; } }
        public string unusableWord { get { return word; } }

        /// <summary>
        /// The part's own conditions and every revising set from the user's features must hold.
        /// </summary>
        public bool check(IEnumerable<ConditionSet> condRevise)
        {
            // The part's own set is checked first, and the loop stops at the first set that fails.
            // With a null condRevise only the own set counts; if the own set holds and the second
            // of two revising sets fails, the result is false.
            if (!condSet.check())
                return false;
            if (condRevise != null)
            {
                foreach (var cs in condRevise)
                {
                    if (!cs.check())
                        return false;
                }
            }
            return true;
        }

        public void Write(BinaryWriter bw)
        {
            bw.Write(actionId);
            bw.Write(durabilityLoss);
            bw.Write(usageRateLoss);
            bw.Write(endDurabilityLoss);
            bw.Write(endUsageRateLoss);
            bw.Write(word);
            bw.Write(hardAct);
            bw.Write(unusableEffect.durabilityLoss);
            bw.Write(unusableEffect.usageRateLoss);
            // The effect count comes before the effects, so Read knows how many FunctionEntry
            // records to take; condSet is written last and must also be read last.
            bw.Write(unusableEffect.actEffects.Count);
            foreach (var eff in unusableEffect.actEffects)
                eff.Write(bw);
            condSet.Write(bw);
        }

        public ActionPart Read(BinaryReader br)
        {
            actionId = br.ReadString();
            durabilityLoss = br.ReadDouble();
            usageRateLoss = br.ReadDouble();
            endDurabilityLoss = br.ReadDouble();
            endUsageRateLoss = br.ReadDouble();
            word = br.ReadString();
            hardAct = br.ReadBoolean();
            unusableEffect.durabilityLoss = br.ReadDouble();
            unusableEffect.usageRateLoss = br.ReadDouble();
            int cnt = br.ReadInt32();
            for (int i = 0; i < cnt; ++i)
                unusableEffect.actEffects.Add(FunctionEntry.Read(br));
            // condSet fills itself in place, so its return value is not needed here.
            condSet.Read(br);
            return this;
        }
    }

    /// <summary>
    /// 物品状态；priority decides between states whose conditions hold at the same time.
    /// </summary>
    public class ItemState
    {
        public string stateName = string.Empty;
        public string desc = string.Empty;
        /// <summary>
        /// Only stored here; the comparison between states that match at the same time is done by
        /// the code that picks the state.
        /// </summary>
        public int priority;
        public List<ActionPart> actPartList = new List<ActionPart>();
        public FeaturePart featurePart = new FeaturePart();

        public void Write(BinaryWriter bw)
        {
            bw.Write(stateName);
            bw.Write(desc);
            bw.Write(priority);
            // Action parts are stored count-first and read back in the same order, so their list
            // order survives a save and load.
            bw.Write(actPartList.Count);
            foreach (var part in actPartList)
                part.Write(bw);
            featurePart.Write(bw);
        }

        public ItemState Read(BinaryReader br)
        {
            stateName = br.ReadString();
            desc = br.ReadString();
            priority = br.ReadInt32();
            int cnt = br.ReadInt32();
            for (int i = 0; i < cnt; ++i)
                actPartList.Add(new ActionPart().Read(br));
            featurePart.Read(br);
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
    public int classId;
    public bool canQuery;
    public bool noLevel;
    public bool durable;
    public bool canRandomSell;
    public bool canStack;
    public double cost;
    public double lifeTime;
    public double naturalLoss;
    public double weight;
    public double sellDurabilityToTimeRate;
    public string usageRateName = string.Empty;
    public List<StateCondition> stateCondList = new List<StateCondition>();
    /// <summary>
    /// Starts with an empty "default" state, so a new item always has a state to fall back on
    /// before any data is read.
    /// </summary>
    public Dictionary<string, ItemState> stateDict = new Dictionary<string, ItemState>() { { "default", new ItemState() } };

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
        // Searches the single tag string, not tagList. string.Contains("") is true, so an empty
        // keyword matches here as well.
        return tag.Contains(keyword);
    }
    public bool DataQueryTitle(string keyword)
    {
        // The title search matches a keyword found in any of id, authorName or name.
        if (keyword == string.Empty) return true;
        return id.Contains(keyword) || authorName.Contains(keyword) || name.Contains(keyword);
    }
    /// <summary>
    /// Searches the condition and function paths and names of every state's action parts.
    /// </summary>
    public bool DataQueryMethod(string keyword)
    {
        if (keyword == string.Empty) return true;
        foreach (var state in stateDict.Values)
        {
            foreach (var part in state.actPartList)
            {
                foreach (var cond in part.condSet.condList)
                {
                    // Matches on each condition's paths and condName; the parts' action ids and
                    // words are not searched.
                    if (cond.paths.Contains(keyword) || cond.condName.Contains(keyword))
                        return true;
                }
                foreach (var func in part.unusableEffect.actEffects)
                {
                    if (func.paths.Contains(keyword) || func.funcName.Contains(keyword))
                        return true;
                }
            }
        }
        return false;
    }
    public bool DataQueryText(string keyword)
    {
        if (keyword == string.Empty) return true;
        foreach (var state in stateDict.Values)
        {
            // Only the state descriptions are searched; item names and say words belong to the
            // title search or to none.
            if (state.desc.Contains(keyword))
                return true;
        }
        return false;
    }
    #endregion

    public override string readTag
    {
        // For example, id "a1" and name "Rope" give "a1/Rope".
        get { return id + "/" + name; }
    }

    public override void Write(BinaryWriter bw)
    {
        // tagList is not part of the stored form; only the tag string is written and read.
        bw.Write(index);
        bw.Write(id);
        bw.Write(insideId);
        bw.Write(authorId);
        bw.Write(authorName);
        bw.Write(name);
        bw.Write(tag);
        bw.Write(classId);
        bw.Write(canQuery);
        bw.Write(noLevel);
        bw.Write(durable);
        bw.Write(canRandomSell);
        bw.Write(canStack);
        bw.Write(cost);
        bw.Write(lifeTime);
        bw.Write(naturalLoss);
        bw.Write(weight);
        bw.Write(sellDurabilityToTimeRate);
        bw.Write(usageRateName);
        // Conditions are stored count-first, in list order.
        bw.Write(stateCondList.Count);
        foreach (var cond in stateCondList)
            cond.Write(bw);
        // Each state is stored after its key, since the key need not equal its stateName.
        bw.Write(stateDict.Count);
        foreach (var kv in stateDict)
        {
            // The key is written before its state, so Read can rebuild the dictionary under the
            // same keys.
            bw.Write(kv.Key);
            kv.Value.Write(bw);
        }
    }

    /// <summary>
    /// Lists are appended to, so read into a fresh object. A stored "default" state replaces the
    /// empty one the object starts with.
    /// </summary>
    public override BinaryData Read(BinaryReader br)
    {
        // Each read here must match the type and order of the write in Write; a mismatch shifts
        // every later field.
        index = br.ReadInt32();
        id = br.ReadString();
        insideId = br.ReadInt32();
        authorId = br.ReadString();
        authorName = br.ReadString();
        name = br.ReadString();
        tag = br.ReadString();
        classId = br.ReadInt32();
        canQuery = br.ReadBoolean();
        noLevel = br.ReadBoolean();
        durable = br.ReadBoolean();
        canRandomSell = br.ReadBoolean();
        canStack = br.ReadBoolean();
        cost = br.ReadDouble();
        lifeTime = br.ReadDouble();
        naturalLoss = br.ReadDouble();
        weight = br.ReadDouble();
        sellDurabilityToTimeRate = br.ReadDouble();
        usageRateName = br.ReadString();
        // The same cnt variable is reused for the condition count and then the state count.
        int cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
            stateCondList.Add(new StateCondition().Read(br));
        cnt = br.ReadInt32();
        for (int i = 0; i < cnt; ++i)
        {
            string key = br.ReadString();
            // Assigning by index lets a stored "default" replace the initial one; if a key
            // appeared twice, the later state would win.
            stateDict[key] = new ItemState().Read(br);
        }
        return this;
    }
}
