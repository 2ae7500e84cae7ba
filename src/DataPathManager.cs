/*
 * Holds the absolute and Resources-relative folder paths the game reads and writes. init builds
 * them from Unity's persistent-data, data and streaming-assets roots. Every path field stays null
 * until init runs, so init must be called before any caller reads them. init also creates the two
 * save folders. The two save-data properties create their subfolders on each read through
 * tryMakeDirectory.
 */
using UnityEngine;

/**
 * 加载目录路径
 */

public static class DataPathManager
{
    //沙盒内存放零件数据的路径
    public static string sandboxPartsData;

    //Resources目录下prefab文件相对路径
    public static string resPrefabSprites;

    /// <summary>
    /// Relative to a Resources folder, the form Resources.Load takes, unlike the absolute paths
    /// that follow.
    /// </summary>
    public static string resPrefabLoadPath;

    //非Resources的资源相对路径 Resources.load读不到资源
    public static string resLoadPath;
    /// <summary>
    /// Absolute paths built in init; each ends in a slash so a file name can be appended directly.
    /// </summary>
    public static string prefabSprites;
    public static string prefabPartsData;
    public static string prefabScenesData;
    public static string prefabUIData;
    public static string prefabGameEvent;
    public static string sceneData;
    public static string tbls;
    public static string logicData;
    public static string eventData;
    public static string buffData;
    public static string itemData;
    public static string itemFormulaData;
    public static string objectiveData;
    public static string featureData;
    public static string dict;
    public static string saveData;

    public static string saveCacheData;
    public static string saveCacheEvent;

    public static void init()
    {
        saveData = Application.persistentDataPath + "/GameData/";

        // saveData and saveCacheData point to the same folder, so files written through either end
        // up side by side.
        saveCacheData = Application.persistentDataPath + "/GameData/";
        saveCacheEvent = Application.persistentDataPath + "/GameData/Event/";

        // Only these two folders are created up front; saveCacheEvent lies inside saveData, and
        // CreateDirectory also creates missing parents.
        tryMakeDirectory(saveData);
        tryMakeDirectory(saveCacheEvent);

        sandboxPartsData = Application.persistentDataPath + "/asset/partsData/";
        resPrefabSprites = "Prefabs/Sprites/";
        resPrefabLoadPath = "Prefabs/";
        resLoadPath = Application.dataPath + "/Resources/";
        prefabSprites = Application.dataPath + "/Resources/Prefabs/Sprites/";
        prefabPartsData = Application.dataPath + "/Resources/Prefabs/Parts/";
        prefabScenesData = Application.dataPath + "/Resources/Prefabs/Scenes/";
        prefabUIData = Application.dataPath + "/Resources/Prefabs/UI/";
        prefabGameEvent = Application.dataPath + "/Resources/Prefabs/GameEvent/";
        // Data tables and scripts are looked up under the streaming-assets root rather than the
        // writable persistent-data root.
        sceneData = Application.streamingAssetsPath + "/Scenes/";
        tbls = Application.streamingAssetsPath + "/Tbls/";
        logicData = Application.streamingAssetsPath + "/Logic/";
        eventData = Application.streamingAssetsPath + "/Event/";
        buffData = Application.streamingAssetsPath + "/Buff/";
        itemData = Application.streamingAssetsPath + "/Item/";
        itemFormulaData = Application.streamingAssetsPath + "/ItemFormula/";
        objectiveData = Application.streamingAssetsPath + "/Objective/";
        featureData = Application.streamingAssetsPath + "/Feature/";
        dict = Application.streamingAssetsPath + "/Dict/";
    }

    /// <summary>
    /// Builds the event folder under saveData and creates it if absent on every read, so saveData
    /// must already be set by init.
    /// </summary>
    public static string saveData_event
    {
        get
        {
            return tryMakeDirectory(saveData + "/event/");
        }
    }

    /// <summary>
    /// Same pattern as saveData_event, for the logicObj folder.
    /// </summary>
    public static string saveData_logicObjTree
    {
        get
        {
            return tryMakeDirectory(saveData + "/logicObj/");
        }
    }

    /// <summary>
    /// Creates the folder, including missing parents, when it does not exist, and returns the same
    /// path unchanged so callers can use it inline; a failed creation throws from
    /// Directory.CreateDirectory.
    /// </summary>
    public static string tryMakeDirectory(string path)
    {
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
        }
        return path;
    }
}
