/*
 * Holds condition entries joined by AND or OR, checks them, builds a readable description and
 * writes them to or reads them from a binary stream. ConditionSet is the basic unit.
 * ConditionFunctionSet pairs one ConditionSet with a list of function entries, and its operate
 * step runs apart from its check. ConditionMixSet combines several ConditionSets either as a
 * main-plus-sub pair or as alternatives. Each class's Read appends to what it already holds, in
 * the same field order its Write emits, so a stream must be read back through the matching class
 * in that order; singleValue is kept only in memory and never written.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;


namespace GameLogic
{
    [Serializable]
    public class ConditionSet
    {
        /// <summary>
        /// 检测条件类型
        /// 0: "且"
        /// 1: "或"
        /// </summary>
        private int _type;

        /// <summary>
        /// Copied onto every current entry by the singleValue setter and onto each entry appended
        /// by Read; it is not part of the binary format.
        /// </summary>
        private bool _singleValue;

        /// <summary>
        /// Entries are checked in list order, and check stops at the first one that decides the
        /// result.
        /// </summary>
        private List<ConditionEntry> _cons = new List<ConditionEntry>();

        /// <summary>
        /// Carried through clone, Read and Write unchanged; nothing in this class reads it.
        /// </summary>
        public string extend = string.Empty;


        public ConditionSet()
        {
        }

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later edits to that list show up here;
        /// singleValue stays false and is not pushed to these entries.
        /// </summary>
        public ConditionSet(List<ConditionEntry> cons, int type = 0)
        {
            this._cons = cons;
            this._type = type;
        }

        public List<ConditionEntry> condList
        {
            get 
            {
                return this._cons;
            }
        }

        /// <summary>
        /// Makes a deep copy: scalar fields are copied and each entry is cloned with argsValueTimes
        /// passed through, so the new set shares no entries with this one.
        /// </summary>
        public ConditionSet clone(double argsValueTimes = 1)
        {
            ConditionSet cs = new ConditionSet();
            cs._type = this._type;
            cs.extend = this.extend;
            cs._singleValue = this._singleValue;
            foreach (var c in this._cons)
            {
                cs._cons.Add(c.clone(argsValueTimes));
            }
            return cs;
        }

        public bool singleValue
        {
            get
            {
                return this._singleValue;
            }
            // Setting the flag also rewrites it on every entry already in the list; entries added
            // later only get it through Read.
            set
            {
                this._singleValue = value;
                foreach (var c in this._cons)
                {
                    c.singleValue = value;
                }
            }
        }

        /// <summary>
        /// An empty set passes. Type 0 fails at the first failing entry, type 1 passes at the first
        /// passing entry, and any other type passes. For example, with entries that check as true,
        /// false, true, type 0 returns false after the second entry and type 1 returns true after
        /// the first.
        /// </summary>
        public bool check(double extValue = 0)
        {
            if (this._cons.Count == 0)
            {
                return true;
            }

            switch (this._type)
            {
                case 0: //且检测
                    foreach (var c in this._cons)
                    {
                        if (!c.check(extValue))
                        {
                            return false;
                        }
                    }
                    return true;
                case 1: //或检测
                    foreach (var c in this._cons)
                    {
                        if (c.check(extValue))
                        {
                            return true;
                        }
                    }
                    return false;
                default:
                    return true;
            }
        }

        public string desc {
            get
            {
                string res = string.Empty;
                // Any non-zero type, not only 1, is written with 或.
                string flagSep = this._type == 0 ? "且" : "或";
                int count = this._cons.Count - 1;
                // Separators go only between entries: three entries A, B, C of type 0 give "A 且 B
                // 且 C", and an empty set gives an empty string.
                for (int i = 0; i < this._cons.Count; i++)
                {
                    res += this._cons[i].desc;
                    if (i < count)
                    {
                        res += " " + flagSep + " ";
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Format is an Int32 type, an Int32 entry count, that many entries, then the extend
        /// string. Entries are appended to the existing list, so reading into a non-empty set keeps
        /// the old entries.
        /// </summary>
        public ConditionSet Read(BinaryReader br)
        {
            this._type = br.ReadInt32();
            int consCount = br.ReadInt32();
            for (int i = 0; i < consCount; i++)
            {
                ConditionEntry ce = ConditionEntry.Read(br);
                // Each read entry takes this set's current singleValue, which is false on a
                // freshly constructed set.
                ce.singleValue = this._singleValue;
                this._cons.Add(ce);
            }
            this.extend = br.ReadString();
            return this;
        }

        /// <summary>
        /// Writes the same fields in the same order Read expects; singleValue is not written, so it
        /// must be set again after reading.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(this._type);
            bw.Write(this._cons.Count);
            foreach (var c in this._cons)
            {
                c.Write(bw);
            }
            bw.Write(this.extend);
        }
    }

    /// <summary>
    /// 条件、功能集合
    /// </summary>
    [Serializable]
    public class ConditionFunctionSet
    {
        /// <summary>
        /// Created up front so Read can fill it in place.
        /// </summary>
        public ConditionSet condSet = new ConditionSet();

        public List<FunctionEntry> funcList = new List<FunctionEntry>();

        public ConditionFunctionSet()
        {
        }

        /// <summary>
        /// Only evaluates the conditions; it does not run the functions.
        /// </summary>
        public bool check(double extValue = 0)
        {
            return this.condSet.check(extValue);
        }

        /// <summary>
        /// Runs every function entry in list order with the same count and revise rate, without
        /// consulting condSet, so a caller that needs gating must call check first.
        /// </summary>
        public void operate(int count = 1, double resultReviseRate = 0)
        {
            foreach (var fnEty in this.funcList)
            {
                fnEty.operate(count, resultReviseRate);
            }
        }

        /// <summary>
        /// Reads the condition set, then an Int32 count and that many function entries, appending
        /// to funcList; this matches the order Write uses.
        /// </summary>
        public ConditionFunctionSet Read(BinaryReader br)
        {
            this.condSet.Read(br);
            int funcListCount = br.ReadInt32();
            for (int i = 0; i < funcListCount; i++)
            {
                this.funcList.Add(FunctionEntry.Read(br));
            }
            return this;
        }

        public void Write(BinaryWriter bw)
        {
            this.condSet.Write(bw);
            bw.Write(this.funcList.Count);
            foreach (var fe in this.funcList)
            {
                fe.Write(bw);
            }
        }

    }

    /// <summary>
    /// Combines ConditionSets either as a main set plus one sub set that must both pass, or as
    /// alternatives where any one passing is enough.
    /// </summary>
    [Serializable]
    public class ConditionMixSet
    {
        //和其它条件是否为“且”关系：主条件与子条件(子条件可以是单独的条件或条件组)
        private bool _isMainSubMode = false;
        //条件集
        private List<ConditionSet> _condSetList = new List<ConditionSet>();

        public string extend = string.Empty;

        public ConditionMixSet()
        {

        }

        /// <summary>
        /// Stores the given list reference itself, so the caller's later edits to it affect this
        /// object.
        /// </summary>
        public ConditionMixSet(bool isMainSubMode, List<ConditionSet> condSetList)
        {
            this._isMainSubMode = isMainSubMode;
            this._condSetList = condSetList;
        }

        public bool isMainSubMode
        {
            get
            {
                return this._isMainSubMode;
            }
        }

        public List<ConditionSet> condSetList
        {
            get
            {
                return this._condSetList;
            }
        }

        /// <summary>
        /// Replaces the mode and the list reference; extend is left as it was.
        /// </summary>
        public void set(bool isMainSubMode, List<ConditionSet> condSetList)
        {
            this._isMainSubMode = isMainSubMode;
            this._condSetList = condSetList;
        }

        public ConditionMixSet clone(double argsValueTimes = 1)
        {
            ConditionMixSet cs = new ConditionMixSet();
            cs._isMainSubMode = this._isMainSubMode;
            cs.extend = this.extend;
            foreach (ConditionSet c in this._condSetList)
            {
                cs._condSetList.Add(c.clone(argsValueTimes));
            }
            return cs;
        }

        /// <summary>
        /// No sets passes, and a single set is checked on its own whatever the mode.
        /// </summary>
        public bool check()
        {
            if (this._condSetList.Count == 0)
            {
                return true;
            }
            if (this._condSetList.Count == 1)
            {
                return this._condSetList[0].check(0);
            }
            //以主子条件方式遍历
            if (this._isMainSubMode)
            {
                // In main-sub mode only the first two sets count and both must pass; any sets
                // after index 1 are ignored.
                return this._condSetList[0].check() && this._condSetList[1].check();
            }

            //遍历所有条件集
            foreach (ConditionSet c in this._condSetList)
            {
                // Otherwise the sets act as alternatives and the first passing set ends the loop
                // with true; if none passes the result is false.
                if (c.check())
                {
                    return true;
                }
            }
            return false;

        }

        /// <summary>
        /// Empty descriptions are skipped, and the separator is added only between two non-empty
        /// parts, so no text begins or ends with it.
        /// </summary>
        public string desc
        {
            get
            {
                if (this._condSetList.Count == 0)
                {
                    return string.Empty;
                }
                if (this._condSetList.Count == 1)
                {
                    return this._condSetList[0].desc;
                }
                string res = string.Empty;
                if (this._isMainSubMode)
                {
                    string d = this._condSetList[0].desc;
                    if (d != string.Empty)
                    {
                        res += d;
                    }
                    d = this._condSetList[1].desc;
                    if (d != string.Empty)
                    {
                        if (res != string.Empty)
                        {
                            res += "\n同时满足: ";
                        }
                        res += d;
                    }
                    return res;
                }

                // For example, descriptions "A", "", "B" give "A\n同时满足: B".
                string tmple = this._condSetList[0].desc;
                if (tmple != string.Empty)
                {
                    res += tmple;
                }
                for (int i = 1; i < this._condSetList.Count; i++)
                {
                    tmple = this._condSetList[i].desc;
                    if (tmple != string.Empty)
                    {
                        if (res != string.Empty)
                        {
                            res += "\n同时满足: ";
                        }
                        res += tmple;
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Reads a Boolean mode, an Int32 count, that many ConditionSets and then extend, appending
        /// to the current list. Each set is built fresh, so its entries get singleValue false.
        /// </summary>
        public ConditionMixSet Read(BinaryReader br)
        {
            this._isMainSubMode = br.ReadBoolean();
            int contentCount = br.ReadInt32();
            for (int i = 0; i < contentCount; i++)
            {
                this._condSetList.Add(new ConditionSet().Read(br));
            }
            this.extend = br.ReadString();

            return this;
        }

        /// <summary>
        /// Mirrors Read field for field, and each ConditionSet writes its own block.
        /// </summary>
        public void Write(BinaryWriter bw)
        {
            bw.Write(this._isMainSubMode);
            bw.Write(this._condSetList.Count);
            foreach (var c in this._condSetList)
            {
                c.Write(bw);
            }
            bw.Write(this.extend);
        }

    }

}
