/*
 * Loads FeatureData records once into lookup tables keyed by id, by index and by tag, and builds
 * Feature objects from them, either directly by id or as random sets. The public random builders
 * gather candidates from indexes or ids plus records whose sub class is listed, and draw a count
 * from 1 to maxNum. _buildLvSetList then chooses distinct signed levels whose sum lies in a range,
 * and _extractFeatureDataList fills each level with one record. Negative records take part with
 * negated levels. The tables are filled only by init, so init has to run before any lookup or
 * builder.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FeatureFactory
{
    /// <summary>
    /// Created on first access to instance and kept from then on; because the constructor is
    /// private, this is the only instance.
    /// </summary>
    private static FeatureFactory m_instance = null;

    private Dictionary<string, FeatureData> m_featureDataDict = new Dictionary<string, FeatureData>();
    private Dictionary<int, FeatureData> m_featureDataIdxDict = new Dictionary<int, FeatureData>();
    /// <summary>
    /// Maps each tag to every record carrying it, in load order.
    /// </summary>
    private Dictionary<string, List<FeatureData>> m_featureTagDict = new Dictionary<string, List<FeatureData>>();

    public Dictionary<string, FeatureData> featureDataDict { get { return m_featureDataDict; } }
    public Dictionary<int, FeatureData> featureDataIdxDict { get { return m_featureDataIdxDict; } }
    public Dictionary<string, List<FeatureData>> featureTagDict { get { return m_featureTagDict; } }

    public static FeatureFactory instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new FeatureFactory();
            return m_instance;
        }
    }

    private FeatureFactory() { }

    /// <summary>
    /// Always returns true. It adds to the tables without clearing them first.
    /// </summary>
    public bool init()
    {
        string filePath = DataPathManager.featureData + "FeatureData.pkg";

        List<FeatureData> list = BinaryData.loadDataPkg<FeatureData>(filePath);
        foreach(FeatureData data in list)
        {
            // A repeated id overwrites, so the last record with that id wins here, while the index
            // table keeps the first record with a given index.
            m_featureDataDict[data.id] = data;
            if (!m_featureDataIdxDict.ContainsKey(data.index))
                m_featureDataIdxDict.Add(data.index, data);
            foreach(string tag in data.tagList)
            {
                if (!m_featureTagDict.ContainsKey(tag))
                    m_featureTagDict[tag] = new List<FeatureData>();
                m_featureTagDict[tag].Add(data);
            }
        }
        Debug.Log("Load Feature Data.[" + list.Count + "]");

        return true;
    }

    public FeatureData getData(string id)
    {
        FeatureData data = null;
        // An empty id is rejected before the lookup; both failure cases log a warning and return
        // null.
        if(id == string.Empty || !m_featureDataDict.TryGetValue(id, out data))
            Debug.LogWarning("Not found FeatureData! ID:" + id);
        return data;
    }

    public Feature buildFeature(string id, bool innate = false)
    {
        FeatureData data = getData(id);
        if (data == null)
            return null;
        // Level 0 makes the Feature take the first level its data defines.
        return new Feature(data, 0, innate);
    }

    public List<Feature> buildFeatureList(List<string> idList, bool innate = false)
    {
        List<Feature> ftList = new List<Feature>();

        // Unknown ids are dropped after getData's warning, so the result can be shorter than
        // idList; order follows idList.
        foreach(string id in idList)
        {
            FeatureData data = getData(id);
            if (data != null)
                ftList.Add(new Feature(data, 0, innate));
        }

        return ftList;
    }

    /// <summary>
    /// Builds features whose signed levels sum to between minLv and maxLv and reports that sum
    /// through level. The result is an empty list with level 0 when there are no candidates, when
    /// both bounds are 0, or when no combination fits.
    /// </summary>
    public List<Feature> buildRandomFeatures(out int level, int maxNum, int minLv, int maxLv, List<int> indexList, List<string> subClassList = null)
    {
        List<FeatureData> dataList = new List<FeatureData>();
        foreach (int idx in indexList)
        {
            FeatureData data = null;
            // Indexes are not de-duplicated here, so a repeated index adds the same record twice.
            if (m_featureDataIdxDict.TryGetValue(idx, out data))
                dataList.Add(data);
            else
                Debug.LogWarning("Not found FeatureData! Index:" + idx);
        }
        // Records whose sub class is listed are added unless already present.
        if (subClassList != null)
        {
            foreach(FeatureData data in m_featureDataDict.Values)
            {
                if (subClassList.Contains(data.className_sub) && !dataList.Contains(data))
                    dataList.Add(data);
            }
        }
        if (dataList.Count == 0 || (minLv == 0 && maxLv == 0))
        {
            level = 0;
            return new List<Feature>();
        }

        // Random.Next excludes its upper bound, so the count is 1..maxNum inclusive;
        // _buildRandomFeatureSet later caps it at the number of candidates.
        return _buildRandomFeatureSet(out level, dataList, Func.random.Next(1, maxNum + 1), minLv, maxLv);
    }

    /// <summary>
    /// Treats level as a target, accepting sums from level - lvOffset to level + lvOffset; for
    /// example, level 5 with lvOffset 2 accepts 3..7. On return, level holds the actual signed sum,
    /// or 0 when nothing was built. An input level of 0 builds nothing.
    /// </summary>
    public List<Feature> buildRandomFeatures(ref int level, int maxNum, List<int> indexList, List<string> subClassList = null, int lvOffset = 0)
    {
        List<FeatureData> dataList = new List<FeatureData>();
        foreach(int idx in indexList)
        {
            FeatureData data = null;
            if (m_featureDataIdxDict.TryGetValue(idx, out data))
                dataList.Add(data);
            else
                Debug.LogWarning("Not found FeatureData! Index:" + idx);
        }
        if (subClassList != null)
        {
            foreach (FeatureData data in m_featureDataDict.Values)
            {
                if (subClassList.Contains(data.className_sub) && !dataList.Contains(data))
                    dataList.Add(data);
            }
        }
        if (dataList.Count == 0 || level == 0)
        {
            level = 0;
            return new List<Feature>();
        }

        return _buildRandomFeatureSet(out level, dataList, Func.random.Next(1, maxNum + 1), level - lvOffset, level + lvOffset);
    }

    /// <summary>
    /// Same as the index overload, but takes record ids and skips repeated ids, so each record is a
    /// candidate once.
    /// </summary>
    public List<Feature> buildRandomFeatures(ref int level, int maxNum, List<string> idList, List<string> subClassList = null, int lvOffset = 0)
    {
        List<FeatureData> dataList = new List<FeatureData>();
        foreach (string id in idList)
        {
            FeatureData data = null;
            if (m_featureDataDict.TryGetValue(id, out data))
            {
                if(!dataList.Contains(data))
                    dataList.Add(data);
            }
            else
                Debug.LogWarning("Not found FeatureData! ID:" + id);
        }
        if (subClassList != null)
        {
            foreach (FeatureData data in m_featureDataDict.Values)
            {
                if (subClassList.Contains(data.className_sub) && !dataList.Contains(data))
                    dataList.Add(data);
            }
        }
        if (dataList.Count == 0 || level == 0)
        {
            level = 0;
            return new List<Feature>();
        }
        return _buildRandomFeatureSet(out level, dataList, Func.random.Next(1, maxNum + 1), level - lvOffset, level + lvOffset);
    }

    //////////////////////////////////////////////////////
    private bool _buildRandomFeaturesFunc(ref List<FeatureData> curResList, List<FeatureData> dataList, List<FeatureData> positiveDataList, List<FeatureData> negativeDataList, int maxNum, int minLv, int maxLv, ref List<Feature> res, ref int resLv)
    {
        // Runs a depth-first search in which curResList grows by one record per call until it
        // holds maxNum. At that point _buildRandomFeatureSetLv must find levels for all of them
        // whose signed sum lies in minLv..maxLv. On success, Features with positive levels go into
        // res and resLv gets the signed sum; on failure, the caller removes its last record and
        // tries another.
        if (curResList.Count > maxNum)
            return false;
        else if (curResList.Count == maxNum)
        {
            List<int> lvList = _buildRandomFeatureSetLv(curResList, minLv, maxLv);
            if (lvList.Count == curResList.Count)
            {
                resLv = 0;
                for(int i=0; i<curResList.Count; ++i)
                {
                    int lv = lvList[i];
                    resLv += lv; 
                    res.Add(new Feature(curResList[i], lv < 0 ? -lv : lv));
                }
                return true;
            }
            return false;
        }

        System.Random random = Func.random;
        // Each depth starts again from the full candidate list, and records already in curResList
        // are rejected by the id check below.
        List<FeatureData> remainList = new List<FeatureData>(dataList);
        bool firstFind = true;
        while (remainList.Count > 0)
        {
            FeatureData data;
            // Only the first pick at each depth is steered: a positive minimum draws from the
            // positive records, a negative maximum from the negative ones, and otherwise any
            // candidate is drawn.
            if(firstFind)
            {
                firstFind = false;
                if (minLv > 0)
                    data = positiveDataList[random.Next(positiveDataList.Count)];
                else if (maxLv < 0)
                    data = negativeDataList[random.Next(negativeDataList.Count)];
                else
                    data = remainList[random.Next(remainList.Count)];
            }
            else
                data = remainList[random.Next(remainList.Count)];

            bool skip = false;
            foreach(var curData in curResList)
            {
                // A record that repeats an id, or shares any tag with a record already chosen, is
                // dropped from this depth's candidates.
                if(curData.id == data.id || curData.tagList.Intersect(data.tagList).Count() > 0)
                {
                    remainList.Remove(data);
                    skip = true;
                    break;
                }
            }
            if (skip)
                continue;

            curResList.Add(data);
            if (_buildRandomFeaturesFunc(ref curResList, dataList, positiveDataList, negativeDataList, maxNum, minLv, maxLv, ref res, ref resLv))
                return true;
            // The pick is undone before another is tried, so curResList is back to its state on
            // entry whenever this call returns false.
            curResList.Remove(data);
            remainList.Remove(data);
        }
        return false;
    }

    /// <summary>
    /// Tries feature counts 1..maxNum in random order, dropping each count that fails, until one
    /// succeeds; if all fail, res stays empty and level is 0. curDataList can be shared across
    /// attempts because a failed search leaves it empty.
    /// </summary>
    private List<Feature> _buildRandomFeatures(out int level, int maxNum, int minLv, int maxLv, List<FeatureData> dataList, List<FeatureData> positiveDataList, List<FeatureData> negativeDataList)
    {
        List<Feature> res = new List<Feature>();
        int resLv = 0;
        System.Random random = Func.random;
        List<FeatureData> curDataList = new List<FeatureData>();
        //i : result feature maximum count
        //check for result feature total level is between min and max, while each feature's level is within minimum
        List<int> rfCountList = new List<int>();
        for (int i = 1; i <= maxNum; ++i)
            rfCountList.Add(i);
        while(rfCountList.Count > 0)
        {
            int curFtCount = rfCountList[random.Next(rfCountList.Count)];
            if (_buildRandomFeaturesFunc(ref curDataList, dataList, positiveDataList, negativeDataList, curFtCount, minLv, maxLv, ref res, ref resLv))
                break;
            rfCountList.Remove(curFtCount);
        }

        level = resLv;
        return res;
    }

    /// <summary>
    /// Gives one level to each of the first five records, with one nested loop per record. Each
    /// record's levels are tried in random order, backtracking depth first, and negative records
    /// contribute negated levels. Returns as soon as the full signed sum lies in minLv..maxLv,
    /// otherwise an empty list. With more than five records only five levels come back, so the
    /// caller's count check fails. Example: A with levels {1,2} and negative B with levels {1,3},
    /// range 0..1, accept 1 and -1.
    /// </summary>
    private List<int> _buildRandomFeatureSetLv(List<FeatureData> dataList, int minLv, int maxLv)
    {
        List<int> resLvList = new List<int>();
        if (dataList.Count > 0)
        {
            System.Random random = Func.random;
            List<int> remain1 = new List<int>();
            foreach(int lv in dataList[0].featureInfoLevelDict.Keys)
                remain1.Add(dataList[0].negative ? -lv : lv);
            int sum = 0;
            while(remain1.Count > 0)
            {
                int lv1 = remain1[random.Next(remain1.Count)];
                resLvList.Add(lv1);
                sum += lv1;

                if(dataList.Count > 1)
                {
                    List<int> remain2 = new List<int>();
                    foreach (int lv in dataList[1].featureInfoLevelDict.Keys)
                        remain2.Add(dataList[1].negative ? -lv : lv);
                    while (remain2.Count > 0)
                    {
                        int lv2 = remain2[random.Next(remain2.Count)];
                        resLvList.Add(lv2);
                        sum += lv2;

                        if (dataList.Count > 2)
                        {
                            List<int> remain3 = new List<int>();
                            foreach (int lv in dataList[2].featureInfoLevelDict.Keys)
                                remain3.Add(dataList[2].negative ? -lv : lv);
                            while (remain3.Count > 0)
                            {
                                int lv3 = remain3[random.Next(remain3.Count)];
                                resLvList.Add(lv3);
                                sum += lv3;
                                if (dataList.Count > 3)
                                {
                                    List<int> remain4 = new List<int>();
                                    foreach (int lv in dataList[3].featureInfoLevelDict.Keys)
                                        remain4.Add(dataList[3].negative ? -lv : lv);
                                    while (remain4.Count > 0)
                                    {
                                        int lv4 = remain4[random.Next(remain4.Count)];
                                        resLvList.Add(lv4);
                                        sum += lv4;

                                        if (dataList.Count > 4)
                                        {
                                            List<int> remain5 = new List<int>();
                                            foreach (int lv in dataList[4].featureInfoLevelDict.Keys)
                                                remain5.Add(dataList[4].negative ? -lv : lv);
                                            while (remain5.Count > 0)
                                            {
                                                int lv5 = remain5[random.Next(remain5.Count)];
                                                resLvList.Add(lv5);
                                                sum += lv5;

                                                // The range is tested only once the last record has
                                                // a level, so partial sums may lie outside it.
                                                if (sum >= minLv && sum <= maxLv)
                                                    return resLvList;

                                                resLvList.Remove(lv5);
                                                sum -= lv5;
                                                remain5.Remove(lv5);
                                            }
                                        }
                                        else if (sum >= minLv && sum <= maxLv)
                                            return resLvList;

                                        resLvList.Remove(lv4);
                                        sum -= lv4;
                                        remain4.Remove(lv4);
                                    }
                                }
                                else if (sum >= minLv && sum <= maxLv)
                                    return resLvList;

                                resLvList.Remove(lv3);
                                sum -= lv3;
                                remain3.Remove(lv3);
                            }
                        }
                        else if (sum >= minLv && sum <= maxLv)
                            return resLvList;

                        resLvList.Remove(lv2);
                        sum -= lv2;
                        remain2.Remove(lv2);
                    }
                }
                else if (sum >= minLv && sum <= maxLv)
                    return resLvList;

                resLvList.Remove(lv1);
                sum -= lv1;
                remain1.Remove(lv1);
            }
        }
        return resLvList;
    }

    /// <summary>
    /// Indexes candidates by signed level, picks one random combination of num distinct level
    /// values from _buildLvSetList, then assigns one record to each level. level returns the signed
    /// sum, or 0 with an empty list when no combination or no assignment works.
    /// </summary>
    private List<Feature> _buildRandomFeatureSet(out int level, List<FeatureData> featureList, int num, int minLv, int maxLv)
    {
        if (num > featureList.Count)
            num = featureList.Count;

        List<Feature> resList = new List<Feature>();
        List<int> lvList = new List<int>();
        // Example: A with levels {1,2}, B with {1} and negative C with {2} give 1:[A,B], 2:[A],
        // -2:[C]. With num 2 and range 0..1, only the pair (2,-2) fits, yielding A at 2 and C at 2
        // with level 0.
        Dictionary<int, List<FeatureData>> lvFtDict = new Dictionary<int, List<FeatureData>>();
        level = 0;
        foreach (FeatureData data in featureList)
        {
            foreach (var pair in data.featureInfoLevelDict)
            {
                // Negative records are filed under negated levels, so they pull the sum down.
                int lv = data.negative ? -pair.Key : pair.Key;
                List<FeatureData> ftList = null;
                if (!lvFtDict.TryGetValue(lv, out ftList))
                {
                    // lvList holds each distinct signed level once, in first-seen order.
                    lvList.Add(lv);
                    lvFtDict[lv] = ftList = new List<FeatureData>();
                }
                ftList.Add(data);
            }
        }
        // A level value is used at most once per combination, so no two features in one result
        // share a signed level. With few distinct levels a large num finds nothing; for example,
        // three records offering only level 1 give lvList [1] and no pair.
        List<List<int>> lvSetList = _buildLvSetList(lvList, num, minLv, maxLv);
        if (lvSetList.Count > 0)
        {
            List<int> lvSet = lvSetList[Func.random.Next(lvSetList.Count)];
            // Levels offered by the fewest records come first, so slots with the fewest choices
            // are filled before slots with many.
            lvSet.Sort((x, y) => lvFtDict[x].Count.CompareTo(lvFtDict[y].Count));

            List<List<FeatureData>> allExtractList = new List<List<FeatureData>>();
            foreach (int lv in lvSet)
                allExtractList.Add(lvFtDict[lv]);

            List<FeatureData> extractList = new List<FeatureData>();
            // extractList is filled in lvSet order, so index i pairs a record with its level.
            if(_extractFeatureDataList(extractList, 0, allExtractList, null))
            {
                for(int i = 0; i<lvSet.Count; ++i)
                {
                    var data = extractList[i];
                    var lv = lvSet[i];
                    level += lv;
                    // The Feature stores a positive level, so a negative record's level is negated
                    // back.
                    resList.Add(new Feature(data, data.negative ? -lv : lv));
                }
            }
        }
        return resList;
    }

    /// <summary>
    /// Fills slot curIdx and recurses to the next slot, returning true once every slot has a
    /// record. A false result goes straight back up, and earlier slots do not try other candidates.
    /// </summary>
    private bool _extractFeatureDataList(List<FeatureData> res, int curIdx, List<List<FeatureData>> allExtractList, FeatureData excludeFt)
    {
        if (curIdx >= allExtractList.Count)
            return true;

        List<FeatureData> curExtractList = allExtractList[curIdx];
        // The exclusion covers every trait picked in earlier slots, so no two traits in one result
        // share an id or a tag.
        if (curExtractList.Count == 0 || (curExtractList.Count == 1 && excludeFt != null && curExtractList[0].id == excludeFt.id))
        {
            // Before failing, the previous slot's pick is taken back out of res.
            if(excludeFt != null)
                res.Remove(excludeFt);
            return false;
        }

        List<FeatureData> filterList = new List<FeatureData>();
        for(int i=0; i< curExtractList.Count; ++i)
        {
            FeatureData ft = curExtractList[i];
            // A candidate is kept only if it has no tag in common with any earlier pick and a
            // different id.
            if (res.All(r => ft.tagList.Intersect(r.tagList).Count() == 0 && ft.id != r.id))
                filterList.Add(curExtractList[i]);
            ft = null;
        }
        // If every candidate was filtered out, the extraction fails.
        if (filterList.Count == 0)
            return false;
        // The pick is passed on as excludeFt for the next slot's quick single-candidate check.
        excludeFt = filterList[Func.random.Next(filterList.Count)];
        res.Add(excludeFt);

        return _extractFeatureDataList(res, ++curIdx, allExtractList, excludeFt);
    }

    /// <summary>
    /// Enumerates every combination of num different positions in lvList (i &lt; j &lt; k ...)
    /// whose sum lies in minLv..maxLv; any num above 4 is handled as 5. Returns null for num &lt;=
    /// 0. Example: lvList [1,2,3] with num 2 and range 3..4 gives [1,2] and [1,3], while [2,3] sums
    /// to 5 and is dropped.
    /// </summary>
    private List<List<int>> _buildLvSetList(List<int> lvList, int num, int minLv, int maxLv)
    {
        if (num <= 0)
            return null;

        int count = lvList.Count;
        List<List<int>> setList = new List<List<int>>();

        if (num == 1)
        {
            for (int i = 0; i < count; ++i)
            {
                int lv = lvList[i];
                if (lv >= minLv && lv <= maxLv)
                    setList.Add(new List<int> { lvList[i] });
            }
        }
        else if (num == 2)
        {
            for (int i = 0; i < count; ++i)
            {
                for (int j = i + 1; j < count; ++j)
                {
                    int sum = lvList[i] + lvList[j];
                    if (sum >= minLv && sum <= maxLv)
                        setList.Add(new List<int> { lvList[i], lvList[j] });
                }
            }
        }
        else if (num == 3)
        {
            for (int i = 0; i < count; ++i)
            {
                for (int j = i + 1; j < count; ++j)
                {
                    for (int k = j + 1; k < count; ++k)
                    {
                        int sum = lvList[i] + lvList[j] + lvList[k];
                        if (sum >= minLv && sum <= maxLv)
                            setList.Add(new List<int> { lvList[i], lvList[j], lvList[k] });
                    }
                }
            }
        }
        else if (num == 4)
        {
            for (int i = 0; i < count; ++i)
            {
                for (int j = i + 1; j < count; ++j)
                {
                    for (int k = j + 1; k < count; ++k)
                    {
                        for (int l = k + 1; l < count; ++l)
                        {
                            int sum = lvList[i] + lvList[j] + lvList[k] + lvList[l];
                            if (sum >= minLv && sum <= maxLv)
                                setList.Add(new List<int> { lvList[i], lvList[j], lvList[k], lvList[l] });
                        }
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < count; ++i)
            {
                for (int j = i + 1; j < count; ++j)
                {
                    for (int k = j + 1; k < count; ++k)
                    {
                        for (int l = k + 1; l < count; ++l)
                        {
                            for (int m = l + 1; m < count; ++m)
                            {
                                int sum = lvList[i] + lvList[j] + lvList[k] + lvList[l] + lvList[m];
                                if (sum >= minLv && sum <= maxLv)
                                    setList.Add(new List<int> { lvList[i], lvList[j], lvList[k], lvList[l], lvList[m] });
                            }
                        }
                    }
                }
            }
        }

        return setList;
    }

    //////////////////////////////////////////////////////
    public static string buildLvFormatDesc(string desc, int level)
    {
        //ex)
        //lv*0.5   => level * 0.5
        //lv*2     => level * 2
        //lv/4     => level / 4
        //lv+1     => level + 1
        //2/4      => 2 / 4
        //lv       => level
        //20       => 20 [no format]
        //2+2      => 2 + 2 [no format]
        string resDesc = desc;
        // Only the text between the first '[' and the first ']' is evaluated. Operators are tried
        // in the order *, /, +, -, and the text must split into exactly two operands, otherwise it
        // is left as is. Each operand is lv or a number for double.Parse, which throws on anything
        // else. Example: level 3 with [lv*0.5] becomes 1.5.
        if (desc.Contains('[') && desc.Contains(']'))
        {
            int idxStart = desc.IndexOf('[') + 1;
            int formatLen = desc.IndexOf(']') - idxStart;
            string formatDesc = desc.Substring(idxStart, formatLen);
            formatDesc = formatDesc.Replace(" ", string.Empty);
            if (formatDesc.Contains('*'))
            {
                string[] subDesc = formatDesc.Split(new char[] { '*' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (subDesc.Length == 2)
                {
                    double lhs = subDesc[0] == "lv" ? level : double.Parse(subDesc[0]);
                    double rhs = subDesc[1] == "lv" ? level : double.Parse(subDesc[1]);
                    double res = lhs * rhs;
                    // Both ToString and double.Parse use the current culture, so the decimal
                    // separator follows it.
                    string resString = res.ToString();
                    resDesc = resDesc.Replace("[" + formatDesc + "]", resString);
                }
            }
            else if (formatDesc.Contains('/'))
            {
                string[] subDesc = formatDesc.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (subDesc.Length == 2)
                {
                    double lhs = subDesc[0] == "lv" ? level : double.Parse(subDesc[0]);
                    double rhs = subDesc[1] == "lv" ? level : double.Parse(subDesc[1]);
                    double res = lhs / rhs;
                    string resString = res.ToString();
                    resDesc = resDesc.Replace("[" + formatDesc + "]", resString);
                }
            }
            else if (formatDesc.Contains('+'))
            {
                string[] subDesc = formatDesc.Split(new char[] { '+' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (subDesc.Length == 2)
                {
                    double lhs = subDesc[0] == "lv" ? level : double.Parse(subDesc[0]);
                    double rhs = subDesc[1] == "lv" ? level : double.Parse(subDesc[1]);
                    double res = lhs + rhs;
                    string resString = res.ToString();
                    resDesc = resDesc.Replace("[" + formatDesc + "]", resString);
                }
            }
            else if (formatDesc.Contains('-'))
            {
                // A leading minus, as in -1, leaves only one operand once empty entries are
                // removed, so that text stays unchanged.
                string[] subDesc = formatDesc.Split(new char[] { '-' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (subDesc.Length == 2)
                {
                    double lhs = subDesc[0] == "lv" ? level : double.Parse(subDesc[0]);
                    double rhs = subDesc[1] == "lv" ? level : double.Parse(subDesc[1]);
                    double res = lhs - rhs;
                    string resString = res.ToString();
                    resDesc = resDesc.Replace("[" + formatDesc + "]", resString);
                }
            }
            else
                resDesc = resDesc.Replace("[" + formatDesc + "]", formatDesc.Replace("lv", level.ToString()));
        }
        return resDesc;
    }
}
