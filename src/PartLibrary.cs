/*
 * Builds a catalogue of Part prefabs and clones them on request. load lists the .prefab files in
 * the directory given by DataPathManager.prefabPartsData and loads each by file name from
 * Resources under Prefabs/Parts. Each Part component is filed by partId, both in the general table
 * that createPart reads and in a table for its type. The library is a lazily created singleton, so
 * every caller shares the same tables.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class PartLibrary
{
    #region singleton
    private static PartLibrary m_instance = null;

    public static PartLibrary instance
    {
        get
        {
            // Created on first access; the private constructor leaves instance as the only way to
            // obtain one.
            if (m_instance == null)
            {
                m_instance = new PartLibrary();
            }

            return m_instance;
        }
    }

    PartLibrary() { }
    #endregion

    private SortedDictionary<int, Part> m_parts = new SortedDictionary<int, Part>();
    private SortedDictionary<int, Background> m_backgrounds = new SortedDictionary<int, Background>();
    private SortedDictionary<int, Goods> m_goods = new SortedDictionary<int, Goods>();
    private SortedDictionary<int, Road> m_roads = new SortedDictionary<int, Road>();
    private SortedDictionary<int, Door> m_doors = new SortedDictionary<int, Door>();
    private SortedDictionary<int, Place> m_places = new SortedDictionary<int, Place>();
    private SortedDictionary<int, Stair> m_stairs = new SortedDictionary<int, Stair>();
    private SortedDictionary<int, Gate> m_gates = new SortedDictionary<int, Gate>();
    private SortedDictionary<int, Player> m_characters = new SortedDictionary<int, Player>();
    private Gateway m_gateway;

    private List<Part> m_extraList = new List<Part>();

    /// <summary>
    /// Instantiating the prefab's Part component clones its whole GameObject and returns the Part
    /// on the copy, and an unknown partId gives null. The clone is not passed through loadData or
    /// _init here.
    /// </summary>
    public Part createPart(int partId)
    {
        if (m_parts.ContainsKey(partId))
        {
            return MonoBehaviour.Instantiate(m_parts[partId]);
        }

        return null;
    }

    string m_basePath = "Prefabs/Parts/";
    public void load()
    {
        _loadAssets(DataPathManager.prefabPartsData);
    }

    public bool save()
    {
        return true;
    }

    /// <summary>
    /// Only files whose extension is exactly .prefab are used, so Door.prefab.meta, with extension
    /// .meta, is skipped, and Door.prefab becomes the resource name Door. The folder scanned on
    /// disk and the Resources path must hold the same names for the load to succeed.
    /// </summary>
    void _loadAssets(string path)
    {
        var dir = new DirectoryInfo(path);
        FileInfo[] fileInfos = dir.GetFiles();
        foreach (var file in fileInfos)
        {
            if (file.Extension == ".prefab")
            {
                string name = file.Name.Substring(0, file.Name.LastIndexOf('.'));
                _loadAsset(name);
            }
        }
    }

    void _loadAsset(string name)
    {
        GameObject go = Resources.Load(m_basePath + name) as GameObject;

        // A failed load or a prefab without a Part is logged and skipped, and the remaining files
        // still load.
        if (go == null)
        {
            Debug.LogError("Load asset failed! :" + m_basePath + name);
            return;
        }

        Part part = go.GetComponent<Part>();
        if (part == null)
        {
            Debug.LogError("Not a Part! :" + m_basePath + name);
            return;
        }

        // A later prefab with the same partId replaces an earlier one, in the order
        // DirectoryInfo.GetFiles returns.
        m_parts[part.partId] = part;

        // Each case casts with as, so a prefab whose type does not match its component class
        // yields null and the following partId access throws. GATEWAY keeps only the last one
        // loaded, and unlisted types stay only in m_parts.
        switch (part.type)
        {
            case Part.Type.BACKGROUND:
                {
                    Background background = part as Background;
                    m_backgrounds[background.partId] = background;
                }
                break;
            case Part.Type.CHARACTER:
                {
                    Player character = part as Player;
                    m_characters[character.partId] = character;
                }
                break;
            case Part.Type.DOOR:
                {
                    Door door = part as Door;
                    m_doors[door.partId] = door;
                }
                break;
            case Part.Type.GOODS:
                {
                    Goods goods = part as Goods;
                    m_goods[goods.partId] = goods;
                }
                break;
            case Part.Type.PLACE:
                {
                    Place place = part as Place;
                    m_places[place.partId] = place;
                }
                break;
            case Part.Type.ROAD:
                m_roads[(part as Road).partId] = part as Road;
                break;
            case Part.Type.STAIR:
                m_stairs[(part as Stair).partId] = part as Stair;
                break;
            case Part.Type.GATE:
                m_gates[(part as Gate).partId] = part as Gate;
                break;
            case Part.Type.GATEWAY:
                m_gateway = part as Gateway;
                break;
            default:
                break;
        }
    }
}
