/*
 * Holds an objective set record and reads and writes it as a fixed binary layout.
 * ObjectiveData.Write emits its header fields, then the count of objectiveDict entries and each
 * Objective, then extend. Each Objective writes its own fields, then its CompleteOption list and
 * its uncomplete effect list, each list preceded by its count. Read consumes the same sequence in
 * the same order, so a field added to a Write must be added at the same position in the matching
 * Read. The IEditableData members expose the header fields and keyword matching for listing and
 * searching records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameLogic;

public class ObjectiveData : BinaryData, IEditableData
{
    public enum TimeType
    {
        TimePoint,
        TimeLength,
    }

    public class Objective
    {
        public string name = string.Empty;
        public string desc = string.Empty;
        public TimeType timeType;
        public TimePoint timePoint = new TimePoint();
        public int timeLength;
        public List<CompleteOption> comleteOptionList = new List<CompleteOption>();
        public List<FunctionEntry> uncompleteEffects = new List<FunctionEntry>();

        public void Write(BinaryWriter bw)
        {
            bw.Write(name);
            bw.Write(desc);
            // The enum is stored by member name and parsed back with Enum.Parse. Renaming a
            // TimeType member therefore makes older data fail to read, while reordering members
            // does not.
            bw.Write(timeType.ToString());
            timePoint.Write(bw);
            bw.Write(timeLength);
            bw.Write(comleteOptionList.Count);
            foreach (var option in comleteOptionList)
                option.Write(bw);
            bw.Write(uncompleteEffects.Count);
            foreach (var eff in uncompleteEffects)
                eff.Write(bw);
        }

        /// <summary>
        /// Appends to the existing lists rather than replacing them, so it expects a freshly
        /// constructed Objective, as the callers in this document supply. It returns this so
        /// construction and reading chain in one expression.
        /// </summary>
        public Objective Read(BinaryReader br)
        {
            name = br.ReadString();
            desc = br.ReadString();
            timeType = (TimeType)System.Enum.Parse(typeof(TimeType), br.ReadString());
            timePoint.Read(br);
            timeLength = br.ReadInt32();
            int length = br.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                comleteOptionList.Add(new CompleteOption().Read(br));
            }

            length = br.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                uncompleteEffects.Add(FunctionEntry.Read(br));
            }
            return this;
        }
    }

    public class CompleteOption
    {
        public ConditionMixSet objectiveCond = new ConditionMixSet();
        public ConditionSet completeCond = new ConditionSet();
        public List<FunctionEntry> completeEffects = new List<FunctionEntry>();
        public bool showCondDesc = false;
        public bool showCompleteNotify = true;
        public string nextObjectiveName = string.Empty;

        /// <summary>
        /// The two flags are written first, ahead of the condition sets, and Read consumes them in
        /// that same order.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(showCondDesc);
            bw.Write(showCompleteNotify);
            objectiveCond.Write(bw);
            completeCond.Write(bw);
            int length = completeEffects.Count;
            bw.Write(length);
            foreach (var eff in completeEffects)
                eff.Write(bw);
            bw.Write(nextObjectiveName);
        }

        public CompleteOption Read(BinaryReader br)
        {
            showCondDesc = br.ReadBoolean();
            showCompleteNotify = br.ReadBoolean();
            objectiveCond.Read(br);
            completeCond.Read(br);
            int length = br.ReadInt32();
            for (int i = 0; i < length; ++i)
            {
                completeEffects.Add(FunctionEntry.Read(br));
            }
            nextObjectiveName = br.ReadString();
            return this;
        }
    }

    public int index;
    public int insideId = 0;
    public string id = string.Empty;

    public string authorId = string.Empty;
    public string authorName = string.Empty;
    public string tag = string.Empty;
    public List<string> tagList = new List<string>();

    public bool canRevise = false;
    public bool canQuery = false;

    public string name = string.Empty;
    public string desc = string.Empty;

    public string classType = string.Empty;
    public Dictionary<string, Objective> objectiveDict = new Dictionary<string, Objective>();

    public string extend = string.Empty;

    /// <summary>
    /// Joins id and name with a slash; for example, id "q1" and name "Intro" give "q1/Intro".
    /// </summary>
    public override string readTag
    {
        get { return id + "/" + name; }
    }

    #region IEditableData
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
    /// An empty keyword matches every record. Otherwise the record matches when id, authorName or
    /// name contains the keyword as an ordinal, case-sensitive substring.
    /// </summary>
    public bool DataQueryTitle(string keyword)
    {
        if (keyword == string.Empty) return true;

        if (id.Contains(keyword))
            return true;

        if (authorName.Contains(keyword))
            return true;

        if (name.Contains(keyword))
            return true;

        return false;
    }

    public bool DataQueryMethod(string keyword)
    {
        return true;
    }

    public bool DataQueryText(string keyword)
    {
        return true;
    }

    /// <summary>
    /// String.Contains returns true for an empty keyword, so an empty search matches every tag here
    /// as well.
    /// </summary>
    public bool DataQueryTag(string keyword)
    {
        return tag.Contains(keyword);
    }
    #endregion

    /// <summary>
    /// tagList is not part of this layout; only the single tag string is stored.
    /// </summary>
    public override void Write(BinaryWriter bw)
    {
        bw.Write(index);
        bw.Write(id);
        bw.Write(insideId);
        bw.Write(authorId);
        bw.Write(authorName);
        bw.Write(tag);
        bw.Write(canRevise);
        bw.Write(canQuery);
        bw.Write(name);
        bw.Write(desc);
        bw.Write(classType);
        // Only the dictionary values are written and keys are not stored; Read rebuilds each key
        // from the objective's name.
        bw.Write(objectiveDict.Count);
        foreach (var objective in objectiveDict.Values)
            objective.Write(bw);
        bw.Write(extend);
    }

    public override BinaryData Read(BinaryReader br)
    {
        index = br.ReadInt32();
        id = br.ReadString();
        insideId = br.ReadInt32();
        authorId = br.ReadString();
        authorName = br.ReadString();
        tag = br.ReadString();
        canRevise = br.ReadBoolean();
        canQuery = br.ReadBoolean();
        name = br.ReadString();
        desc = br.ReadString();
        classType = br.ReadString();
        int length = br.ReadInt32();
        for (int i = 0; i < length; ++i)
        {
            Objective objective = new Objective().Read(br);
            // Dictionary.Add throws on a repeated key, so two objectives with the same name in the
            // data stop the read with an exception.
            objectiveDict.Add(objective.name, objective);
        }

        extend = br.ReadString();
        return this;
    }
}
