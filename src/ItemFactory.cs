using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created singleton that holds every item definition from ItemData.pkg, by id.
/// </summary>
public class ItemFactory
{
    private static ItemFactory m_instance;

    private Dictionary<string, ItemData> m_itemDict = new Dictionary<string, ItemData>();

    private ItemFactory()
    {
    }

    public Dictionary<string, ItemData> itemDict
    {
        get { return m_itemDict; }
    }

    public static ItemFactory instance
    {
        get
        {
            if (m_instance == null)
                m_instance = new ItemFactory();
            return m_instance;
        }
    }

    /// <summary>
    /// A duplicate id in the package keeps the last entry.
    /// </summary>
    public bool init()
    {
        string path = DataPathManager.itemData + "ItemData.pkg";
        List<ItemData> dataList = BinaryData.loadDataPkg<ItemData>(path);
        foreach (ItemData data in dataList)
            m_itemDict[data.id] = data;

        Debug.Log("Load Item Data.[" + dataList.Count + "]");
        return true;
    }

    /// <summary>
    /// Unknown ids give null; callers check.
    /// </summary>
    public ItemData getItemData(string id)
    {
        ItemData data = null;
        m_itemDict.TryGetValue(id, out data);
        return data;
    }

    /// <summary>
    /// The first item whose display name matches, or null.
    /// </summary>
    public ItemData getItemDataByName(string name)
    {
        foreach (ItemData data in m_itemDict.Values)
        {
            if (data.name == name)
                return data;
        }
        return null;
    }
}
