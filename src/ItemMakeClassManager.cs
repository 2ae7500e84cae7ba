/*
 * Caches the item-make class table rows in a singleton, keyed by each row's Name so they can be
 * looked up by name. itemMakeClassDict stays empty until init has run.
 */
using System.Collections.Generic;

public class ItemMakeClassManager
{
    static ItemMakeClassManager m_instance = null;
    public static ItemMakeClassManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new ItemMakeClassManager();
            }
            return m_instance;
        }       
    }
    ItemMakeClassManager(){}

    Dictionary<string, TBL_Class_ItemMake> m_itemMakeClassDict = new Dictionary<string, TBL_Class_ItemMake>();
    public Dictionary<string, TBL_Class_ItemMake> itemMakeClassDict
    {
        get { return m_itemMakeClassDict; } 
    }

    public void init()
    {
        // The table rows come keyed by int. If two rows share a Name, the one enumerated later
        // overwrites the earlier one, and a null result leaves the dictionary unchanged.
        Dictionary<int, TBL_Class_ItemMake> itemMakeClassDict = TableDataManager<TBL_Class_ItemMake>.instance.getTbls(0);
        if (itemMakeClassDict != null)
        {
            foreach(var value in itemMakeClassDict.Values)
            {
                m_itemMakeClassDict[value.Name] = value;
            }
        }
    }
}
