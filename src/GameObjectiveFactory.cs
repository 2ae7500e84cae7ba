/*
 * Lazily created singleton that loads every ObjectiveData record from ObjectiveData.pkg under the
 * objective data path into a dictionary keyed by id, then answers lookups by id from it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GameObjectiveFactory
{
	private static GameObjectiveFactory m_instance = null;

    private Dictionary<string, ObjectiveData> _dataDict = new Dictionary<string, ObjectiveData>();

    public Dictionary<string, ObjectiveData> dataDict {
        get { return _dataDict; }
    }

    private GameObjectiveFactory()
	{
	}

	public static GameObjectiveFactory instance
	{
		get
		{
            if (GameObjectiveFactory.m_instance == null)
			{
                GameObjectiveFactory.m_instance = new GameObjectiveFactory();
			}
            return GameObjectiveFactory.m_instance;
		}
	}

	public bool init()
	{
        // Records with the same id overwrite earlier ones, and calling init again merges into the
        // existing dictionary. It always returns true.
        string path = DataPathManager.objectiveData + "ObjectiveData.pkg";
        List<ObjectiveData> odList = BinaryData.loadDataPkg<ObjectiveData>(path);
        foreach (ObjectiveData objData in odList)
        {
            this._dataDict[objData.id] = objData;
        }
        Debug.Log(string.Concat(new object[]
		{
                "Load Objective Data.[",
                odList.Count,
			"]"
		}));
		return true;
	}

    /// <summary>
    /// 获取任务数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ObjectiveData getObjectiveData(string id)
    {
        // An unknown id returns null instead of throwing, so callers must check the result.
        if (!this._dataDict.ContainsKey(id))
        {
            return null;
        }
        return this._dataDict[id];
    }
}
