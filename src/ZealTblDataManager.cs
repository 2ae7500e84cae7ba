using System.Collections.Generic;

/// <summary>
/// Zeal tables by lookup: the lines said while or after an action by zeal grade and keyword, and
/// what acting with a zeal at a grade adds to amusement and feeling. Built by init from
/// TBL_ZealReaction and TBL_ZealRevise once MainGame has loaded them.
/// </summary>
public class ZealTblDataManager
{
    public class ReviseData
    {
        public double Amusement;
        public double Feeling;
    }

    static ZealTblDataManager m_instance = null;
    public static ZealTblDataManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ZealTblDataManager();
            }
            return m_instance;
        }
    }
    ZealTblDataManager(){}

    // "type/grade/keyword" -> lines; "zeal/grade" -> revise
    Dictionary<string, List<string>> m_reactionDict = new Dictionary<string, List<string>>();
    Dictionary<string, ReviseData> m_reviseDict = new Dictionary<string, ReviseData>();

    public void init()
    {
        m_reactionDict.Clear();
        m_reviseDict.Clear();
        Dictionary<int, TBL_ZealReaction> reactionTbls = TableDataManager<TBL_ZealReaction>.instance.getTbls(0);
        if (reactionTbls != null)
        {
            foreach (TBL_ZealReaction tbl in reactionTbls.Values)
            {
                string key = tbl.Type + "/" + tbl.Grade + "/" + tbl.KeyWord;
                if (!m_reactionDict.ContainsKey(key))
                {
                    m_reactionDict[key] = new List<string>();
                }
                m_reactionDict[key].Add(tbl.Text);
            }
        }
        Dictionary<int, TBL_ZealRevise> reviseTbls = TableDataManager<TBL_ZealRevise>.instance.getTbls(0);
        if (reviseTbls != null)
        {
            foreach (TBL_ZealRevise tbl in reviseTbls.Values)
            {
                m_reviseDict[tbl.Zeal + "/" + tbl.Grade] = new ReviseData() { Amusement = tbl.Amusement, Feeling = tbl.Feeling };
            }
        }
    }

    /// <summary>
    /// A random line among those of every keyword at this grade; type 0 while acting, 1 at the end.
    /// Empty when none fits.
    /// </summary>
    public string getReactionText(int grade, List<string> keywords, int type)
    {
        List<string> lines = new List<string>();
        foreach (string keyword in keywords)
        {
            List<string> list;
            if (m_reactionDict.TryGetValue(type + "/" + grade + "/" + keyword, out list))
            {
                lines.AddRange(list);
            }
        }
        return lines.Count == 0 ? string.Empty : Func.Random(lines.ToArray());
    }

    /// <summary>
    /// Null when the zeal has no revise at this grade.
    /// </summary>
    public ReviseData getReviseData(string zealId, int grade)
    {
        ReviseData revise;
        m_reviseDict.TryGetValue(zealId + "/" + grade, out revise);
        return revise;
    }
}
