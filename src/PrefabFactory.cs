/*
 * Loads Unity Resources assets and caches them: UI prefabs by name, part prefabs by part id, and
 * sprites by full resource path, with fresh instances handed out from the cached prototypes. init
 * must run before parts are requested, because it builds the part-id-to-prefab-name map that
 * _loadPartAsset reads, and it also preloads sprites from three icon folders. releaseAssets and
 * releasePartAssets drop the UI and part caches and let Unity unload whatever is no longer
 * referenced.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabFactory
{
    private static PrefabFactory m_instance = null;

    /// <summary>
    /// Created on first access; the constructor is private, so this getter is the only way to
    /// obtain an instance.
    /// </summary>
    public static PrefabFactory instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new PrefabFactory();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// 界面prefab物体路径
    /// </summary>
    private string m_exUIPath;
    /// <summary>
    /// 零件物体路径
    /// </summary>
    private string m_exPartPath;
    /// <summary>
    /// 资源根路径
    /// </summary>
    private string m_baseResPath;

    /// <summary>
    /// [PartID, Prefab Name]
    /// </summary>
    private Dictionary<int, string> m_partNameDict = new Dictionary<int, string>();
    /// <summary>
    /// [原型路径 + 原型名/id, prefab]
    /// </summary>
    private Dictionary<string, GameObject> m_gameObjList = new Dictionary<string, GameObject>();
    /// <summary>
    /// [PartID, Part]
    /// </summary>
    private Dictionary<int, Part> m_partDict = new Dictionary<int, Part>();

    private Dictionary<string, Sprite> m_spriteDict = new Dictionary<string, Sprite>();

    /// <summary>
    /// 资源出来目录初始化
    /// </summary>
    private PrefabFactory()
    {
        m_exUIPath = "Prefabs/UI/";
        m_exPartPath = "Prefabs/Parts/";
        m_baseResPath = Application.dataPath + "/Resources/";
    }

    public void init()
    {
        _loadPartNameDict();
        string path = DataPathManager.resPrefabLoadPath + "SkillIcon/";
        SpriteRenderer[] sprites;
        sprites = Resources.LoadAll<SpriteRenderer>(path);
        foreach (var sprite in sprites)
        {
            // Keys are the folder path plus the renderer name, the same form callers pass to
            // getSprite; Dictionary.Add throws on a repeated key, so names must be unique within
            // each folder.
            m_spriteDict.Add(path + sprite.name, sprite.sprite);
        }
        path = DataPathManager.resPrefabSprites + "ItemIcon/";
        sprites = Resources.LoadAll<SpriteRenderer>(path);
        foreach (var sprite in sprites)
        {
            m_spriteDict.Add(path + sprite.name, sprite.sprite);
        }
        path = DataPathManager.resPrefabSprites + "Think/";
        sprites = Resources.LoadAll<SpriteRenderer>(path);
        foreach (var sprite in sprites)
        {
            m_spriteDict.Add(path + sprite.name, sprite.sprite);
        }
        // The part prefabs loaded for the name map are no longer referenced and can be unloaded;
        // sprites stay alive through the dictionary.
        Resources.UnloadUnusedAssets();
    }

    public void releaseAssets()
    {
        // Only cached UI prototypes are dropped; sprites, part prefabs and the name map stay.
        m_gameObjList.Clear();
        Resources.UnloadUnusedAssets();
    }

    public void releasePartAssets()
    {
        m_partDict.Clear();
        Resources.UnloadUnusedAssets();
    }

    public Sprite getSprite(string prefabName)
    {
        Sprite sprite = null;

        // On a miss the prefab is instantiated to read its sprite, the sprite is cached and the
        // copy is destroyed right away.
        if (m_spriteDict.TryGetValue(prefabName, out sprite) == false)
        {
            SpriteRenderer sr = create<SpriteRenderer>(prefabName);
            if (sr == null)
            {
                Debug.LogWarning("Not found SpritePrefab! /" + prefabName);
                return null;
            }
            m_spriteDict[prefabName] = sprite = sr.sprite;
            Object.DestroyImmediate(sr.gameObject);
        }
        return sprite;
    }

    public GameObject createUI(string prefabName)
    {
        if (!m_gameObjList.ContainsKey(prefabName))
        {
            // Each UI prototype is loaded once from Prefabs/UI/ and kept until releaseAssets.
            m_gameObjList[prefabName] = _loadAsset(m_exUIPath, prefabName) as GameObject;
        }

        return Object.Instantiate<GameObject>(m_gameObjList[prefabName]);
    }

    public Part createPart(int partId)
    {
        Part prefab = null;
        // Part prefabs load on first request through the name map, so an id missing from it gives
        // null with a warning.
        if (m_partDict.TryGetValue(partId, out prefab) == false)
        {
            prefab = _loadPartAsset(partId);
            if (prefab == null)
            {
                Debug.LogWarning("Not found Part! ID:" + partId);
                return null;
            }
            m_partDict[partId] = prefab;
        }
        return Object.Instantiate<Part>(prefab);
    }

    public bool getPartInfo(int partId, out string name, out System.Type tempDataType)
    {
        name = string.Empty;
        tempDataType = null;

        Part prefab = null;
        if (m_partDict.TryGetValue(partId, out prefab) == false)
        {
            prefab = _loadPartAsset(partId);
            if (prefab == null)
            {
                Debug.LogWarning("Not found Part! ID:" + partId);
                return false;
            }
            m_partDict[partId] = prefab;
        }
        // Gives the prefab's name and tempDataType without instantiating it.
        name = prefab.name.Clone() as string;
        tempDataType = prefab.tempDataType;
        return true;
    }

    public T create<T>(string resFilename) where T : Object
    {
        // The result is an instantiated copy that the caller owns, or null with a warning when the
        // resource is missing.
        T asset = Resources.Load<T>(resFilename);
        if (asset == null)
        {
            Debug.LogWarning("Create Prefab failed! :" + resFilename);
            return null;
        }
        return Object.Instantiate<T>(asset);
    }

    private void _loadPartAssets()
    {
        Part[] parts = Resources.LoadAll<Part>(m_exPartPath);
        foreach (var part in parts)
        {
            m_partDict[part.partId] = part;
        }
        Debug.LogFormat("Load [{0}] parts.", m_partDict.Count);
    }

    private Part _loadPartAsset(int partId)
    {
        string prefabName = null;
        if (m_partNameDict.TryGetValue(partId, out prefabName))
        {
            return Resources.Load<Part>(m_exPartPath + prefabName);
        }
        return null;
    }

    private void _loadPartNameDict()
    {
        Part[] parts = Resources.LoadAll<Part>(m_exPartPath);
        foreach (var part in parts)
        {
            // When two prefabs share a partId, the one loaded later wins.
            m_partNameDict[part.partId] = part.name;
        }
        Debug.LogFormat("Load [{0}] parts.", m_partNameDict.Count);
        parts = null;
    }

    private Object _loadAsset(string path, string name)
    {
        return Resources.Load(path + name);
    }
}
