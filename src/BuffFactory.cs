/*
 * Loads buff records from a binary package file into a dictionary keyed by id, held by a single
 * lazily created instance that getBuffData queries; init must run first, or every lookup returns
 * null.
 */
using System.Collections.Generic;
using UnityEngine;


public class  BuffFactory
{
	private static BuffFactory m_instance;
	
	//buffid-buffdata
	private Dictionary<string,BuffData>  _buffDataDict = new Dictionary<string, BuffData>();
	private BuffFactory()
    {
	}
    
    public Dictionary<string,BuffData> buffDataDict
    {
    	get{return _buffDataDict;}
    }

    public static BuffFactory instance
    {
    	get{
            if (m_instance == null)
	        {
		        m_instance = new BuffFactory();
	        }
	        return m_instance;
        }
    }

    public bool init()
    {
    	//载入BuffData.pkg
    	string path = DataPathManager.buffData + "BuffData.pkg";
    	List<BuffData> dataList = BinaryData.loadDataPkg<BuffData>(path);

    	foreach (BuffData data in dataList) {
    		// A later record with a repeated id overwrites the earlier one.
    		_buffDataDict[data.id] = data;
    	}

    	Debug.Log("Load Buff Data.[" + dataList.Count + "]");
       	return true; 	
    }

    public BuffData getBuffData(string id){
    	// An unknown id gives null rather than throwing.
    	if(!_buffDataDict.ContainsKey(id)){
    		return null;
    	}
    	return _buffDataDict[id];
    }
}
