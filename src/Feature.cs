/*
 * Wraps one FeatureData record at a chosen level and exposes that level's item, make and action
 * data. The description is resolved once, in the constructor, through
 * FeatureFactory.buildLvFormatDesc. Two static helpers search a list of features by id or by
 * class.
 */
using System.Collections.Generic;
using System.Linq;

public class Feature
{
    private FeatureData m_data = null;
    public bool innate = false;
    /// <summary>
    /// Once a constructor has run, this is always a key of the data's level dictionary, so the
    /// level-indexed properties below can index it directly.
    /// </summary>
    private int m_level = 0;
    private string m_desc = string.Empty;

	public Feature(string id, int lv = 0, bool innate = false)
    {
        // id must name loaded data, because getData returns null for an unknown id and the next
        // lines read through that result.
        m_data = FeatureFactory.instance.getData(id);
        this.innate = innate;
        // A level of 0, or one the data lacks, falls back to the first key the dictionary
        // enumerates. For example, keys {2,4} with lv 3 give level 2. An empty dictionary makes
        // First throw.
        if (lv == 0 || !m_data.featureInfoLevelDict.ContainsKey(lv))
            m_level = m_data.featureInfoLevelDict.First().Key;
        else
            m_level = lv;
        // The description is built for this level only and is not rebuilt later.
        m_desc = FeatureFactory.buildLvFormatDesc(m_data.desc, m_level);
    }

    public Feature(FeatureData data, int lv = 0, bool innate = false)
    {
        m_data = data;
        this.innate = innate;
        if (lv == 0 || !data.featureInfoLevelDict.ContainsKey(lv))
            m_level = data.featureInfoLevelDict.First().Key;
        else
            m_level = lv;
        m_desc = FeatureFactory.buildLvFormatDesc(m_data.desc, m_level);
    }

    public string name { get { return m_data.affix; } }
    public string id { get { return m_data.id; } }
    public string desc { get { return m_desc; } }
    public int level { get { return m_level; } }
    public string mainClass { get { return m_data.className_main; } }
    public string subClass { get { return m_data.className_sub; } }
    public bool negative { get { return m_data.negative; } }
    public FeatureData.ItemFeature itemFeature { get { return m_data.featureInfoLevelDict[m_level].itemFeature; } }
    public FeatureData.MakeFeature makeFeature { get { return m_data.featureInfoLevelDict[m_level].makeFeature; } }
    public List<FeatureData.ActionFeature> actFeatureList { get { return m_data.featureInfoLevelDict[m_level].actFeatureList; } }

    //////////////////////////////////////////////////////
    public static Feature getFeatureInList(List<Feature> list, string featureId)
    {
        foreach(Feature ft in list)
        {
            if (ft.id == featureId)
                return ft;
        }
        return null;
    }

    /// <summary>
    /// An empty subClass matches on the main class alone; otherwise both classes must match. The
    /// first match in list order wins, and null is returned if there is none.
    /// </summary>
    public static Feature getFeatureInListWithClass(List<Feature> list, string mainClass, string subClass = "")
    {
        foreach(Feature ft in list)
        {
            if (ft.mainClass == mainClass)
            {
                if (subClass == string.Empty || ft.subClass == subClass)
                    return ft;
            }
        }
        return null;
    }
}
