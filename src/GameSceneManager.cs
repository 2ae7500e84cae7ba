/*
 * Holds every game scene keyed by object name and tracks the current one. Scenes come from editor
 * children, from scene prefabs, or from saved config bytes cloned onto a base template. init
 * builds them and subscribes to game-time ticks, and release undoes that. changeScene clears the
 * current scene's map and builds the next, raising the before and after events around the switch.
 * Lookups by name, id or type, goods searches and index building all walk the same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using LitJson;
using GameLogic;

//场景管理器
public class GameSceneManager : MonoBehaviour, ILogicObject 
{
	public enum SceneType
	{
		CurrentScene,
		Home,
		School,
		Company,
	}

	//事件处理区
	public delegate void beforeSceneChangeDelegate();
	public delegate void onSceneChangedDelegate();
	
	public  GameScene currentScene { get { return m_currentScene; } }
	private GameScene m_currentScene = null;
	
	public string defaultScene = "Scene1_default";
	
	/// <summary>
	/// Keyed by the GameObject name, not sceneName; findSceneByObjName and changeScene(string) use
	/// the key, while the other lookups scan the values.
	/// </summary>
	private Dictionary<string, GameScene> m_scenes = new Dictionary<string, GameScene>();
	private string m_basePath = "Prefabs/Scenes/";
	
	private event beforeSceneChangeDelegate _beforeSceneChangeEvent;
	private event onSceneChangedDelegate _onSceneChangedEvent;
	
	public void registerSceneEvent(beforeSceneChangeDelegate bef, onSceneChangedDelegate chg)
	{
		_beforeSceneChangeEvent += bef;
		_onSceneChangedEvent += chg;
	}
	
	public void releaseSceneEvent(beforeSceneChangeDelegate bef, onSceneChangedDelegate chg)
	{
		_beforeSceneChangeEvent -= bef;
		_onSceneChangedEvent -= chg;
	}
	
	public GameScene findScene(string sceneName)
	{
		foreach (GameScene gs in m_scenes.Values)
		{
			if (gs.sceneName == sceneName)
			{
				return gs;
			}
		}
		
		return null;
	}
	
	public GameScene findScene(int sceneId)
	{
		// -1 and -2 are replaced by the player's home and school ids; any other id is matched
		// against sceneID as given.
		if (sceneId == -1)
		{
			sceneId = GameWorld.Player.subInfo.homeId;
		}
		else if (sceneId == -2)
		{
			sceneId = GameWorld.Player.subInfo.schoolId;
		}
		foreach (GameScene gs in m_scenes.Values)
		{
			if (gs.sceneID == sceneId)
			{
				return gs;
			}
		}
		
		return null;
    }

	public GameScene findSceneByObjName(string name)
	{
		GameScene gs = null;
		m_scenes.TryGetValue(name, out gs);
		return gs;
	}
	
	public GameScene findScene(SceneType type, Character character)
	{
		// CurrentScene returns at once; the other types pass the character's id to findScene(int),
		// so an id of -1 or -2 there also resolves through the player's ids.
		int sceneId = -9999;
		switch (type)
		{
			case SceneType.CurrentScene:
				return m_currentScene;
			case SceneType.Home:
				sceneId = character.homeId;
				break;
			case SceneType.School:
				sceneId = character.schoolId;
				break;
			case SceneType.Company:
				sceneId = character.companyId;
				break;
		}
		
		return findScene(sceneId);
	}
	
	public Dictionary<string, GameScene> scenes { get { return m_scenes; } }

	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}
	
	public void init(bool newGame = false)
	{
		GameWorldManager gwm = GameWorldManager.instance;
		gwm.gameTime.registerMinuteChangedEvent(_onMinuteChanged);
		gwm.gameTime.registerHourChangedEvent(_onHourChanged);
		
		// Every stored scene is built and given its actions, whether or not it is active.
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.buildScene(newGame);
			it.Value.buildActions();
		}
	}
	
	public void release()
	{
		GameWorldManager gwm = GameWorldManager.instance;
		gwm.gameTime.releaseMinuteChangedEvent(_onMinuteChanged);
		gwm.gameTime.releaseHourChangedEvent(_onHourChanged);
		
		// Scenes stay in m_scenes after release and are only deactivated; clearAllScenes destroys
		// them and empties the dictionary.
		m_currentScene = null;
		
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.releaseScene();
			it.Value.gameObject.SetActive(false);
		}
	}
	
	//处理游戏事件
	public void onGameStart(bool isNewGame)
	{
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.onGameStart(isNewGame);
		}
	}
	
	public void onGameEnded()
	{
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.onGameEnded();
		}
	}
	
	public void onGameTimeUpdate(float gameDeltaTime)
	{
		foreach (KeyValuePair<string, GameScene> it in scenes)
		{
			it.Value.onGameTimeUpdate(gameDeltaTime);
		}
	}
	
	public void clearAllScenes()
	{
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.clearAllData();
			Destroy(it.Value.gameObject);
		}
		
		m_scenes.Clear();
	}
	
	public void changeScene(int sceneId)
	{
		foreach (GameScene gs in m_scenes.Values)
		{
			if (gs.sceneID == sceneId)
			{
				changeScene(gs);
				return;
			}
		}
		
		Debug.LogWarning("Not found Scene ID:" + sceneId);
	}
	
	public void changeScene(string objName)
	{
		if (!m_scenes.ContainsKey(objName))
		{
			return;
		}
		
		changeScene(m_scenes[objName]);
	}
	
	public void changeScene(GameScene gs)
	{
		if (gs == null)
		{
			return;
		}
		
		// With no current scene, the before event is not raised and nothing is cleared. Passing
		// the current scene again clears its map and rebuilds it.
		if (m_currentScene != null)
		{
			if (_beforeSceneChangeEvent != null)
			{
				_beforeSceneChangeEvent();
			}
			
			m_currentScene.clearMap();
			m_currentScene.gameObject.SetActive(false);
		}
		
		m_currentScene = gs;
		m_currentScene.gameObject.SetActive(true);
		m_currentScene.buildMap();
		
		if (_onSceneChangedEvent != null)
		{
			_onSceneChangedEvent();
		}
	}

	public Goods findGoods(int sceneId, int goodsClass, int goodsIdx)
	{
		GameScene gs = findScene(sceneId);
		if (gs != null)
		{
			return gs.findGoods(goodsClass, goodsIdx);
		}
		
		return null;
	}
	
	public List<Goods> findGoodsList(int sceneId, int goodsClass, int goodsIdx)
	{
		GameScene gs = findScene(sceneId);
		if (gs != null)
		{
			return gs.findGoodsList(goodsClass, goodsIdx);
		}
		
		// Returns an empty list, not null, when no scene matches the id.
		return new List<Goods>();
	}

	private void _onMinuteChanged(int addMinute)
	{
		GameWorldManager gwm = GameWorldManager.instance;
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.onMinuteChanged(addMinute);
		}
	}
	
	private void _onHourChanged(int addHour)
	{
		GameWorldManager gwm = GameWorldManager.instance;
		foreach (KeyValuePair<string, GameScene> it in m_scenes)
		{
			it.Value.onHourChanged(addHour);
		}
	}

	//保存和加载数据，分为场景设计器和游戏内
	//场景设计器在Unity编辑器内
	public void loadUnityEditorData()
	{
		for (int i = 0; i < transform.childCount; ++i)
		{
			GameScene gs = transform.GetChild(i).GetComponent<GameScene>();
			if (gs != null)
			{
				// Editor children are keyed by their existing object name and left inactive after
				// loading.
				m_scenes[gs.name] = gs;
				gs.transform.parent = transform;
				
				gs.loadLocalData();
				
				gs.gameObject.SetActive(false);
			}
		}
	}
	
	//加载游戏模板，过滤掉BaseGameScene和NewGameScene
	public void loadTemplateData()
	{
		//遍历所有的Prefab
		DirectoryInfo dir = new DirectoryInfo(DataPathManager.prefabScenesData);
		DirectoryInfo dir1 = new DirectoryInfo(DataPathManager.sceneData);
		foreach(FileInfo file in dir.GetFiles()) //getFile()表示获取文件,下同.
		{ 
			if( file.Extension == ".prefab" )
			{
				// Cuts at the last dot, so Scene1.prefab gives Scene1, which is both the Resources
				// path suffix and the dictionary key.
				string fileName = file.Name.Substring(0, file.Name.LastIndexOf('.'));
				if (fileName == "BaseGameScene" || fileName == "NewGameScene")
				{
					continue;
				}
				
				GameScene gs = ((Object.Instantiate(Resources.Load(m_basePath + fileName)) as GameObject).GetComponent<GameScene>());
				gs.name = fileName;
				m_scenes[fileName] = gs;
				gs.transform.parent = transform;
				
				gs.loadLocalData();
			}
		}
		
		// Deactivates every stored scene, including any that were added before this call.
		foreach (GameScene gs in m_scenes.Values)
		{
			gs.gameObject.SetActive(false);
		}
	}
	
	//保存游戏内数据，通过BaseGameScene模板克隆而来
	public void saveData()
	{
		foreach (GameScene gs in m_scenes.Values)
		{
			gs.saveConfigData(DataPathManager.sceneData);
		}
		
		Debug.Log("Save SceneData Ok.");
	}
	
	public void saveDataFileNameDict()
	{
		List<string> fileNames = new List<string>();
		
		DirectoryInfo dir = new DirectoryInfo(DataPathManager.sceneData);
		foreach(FileInfo file in dir.GetFiles())
		{ 
			if( file.Extension == ".scene" )
			{
				fileNames.Add(file.Name);
			}
		}
		
		// Lists the .scene files now in sceneData; loadData reads only this list, so scene files
		// written after the last call are not loaded.
		Debug.Log("Write [" + BinaryFileDict.Write(DataPathManager.sceneData + "SceneName.dict", fileNames) + "] SceneNames.");
	}
	
	public bool loadData()
	{
		GameScene BaseGameScene = (Resources.Load(m_basePath + "BaseGameScene") as GameObject).GetComponent<GameScene>();
		
		Dictionary<string, byte[]> fileNames = BinaryFileDict.Read(DataPathManager.sceneData + "SceneName.dict");
		foreach (KeyValuePair<string, byte[]> kvp in fileNames)
		{
			// Each entry clones the BaseGameScene template and fills it from the entry's name and
			// bytes; the dictionary key is the object's name after loadConfigData.
			GameScene gs = Object.Instantiate<GameScene>(BaseGameScene);
			
			gs.loadConfigData(kvp.Key, kvp.Value);
			gs.transform.parent = transform;
			m_scenes[gs.name] = gs;
		
			gs.gameObject.SetActive(false);
		}
		
		if (m_scenes.Count > 0)
		{
			// If defaultScene is not among the loaded keys, the first key the dictionary
			// enumerates replaces it.
			if (!m_scenes.ContainsKey(defaultScene))
			{
				foreach (string name in m_scenes.Keys)
				{
					defaultScene = name;
					break;
				}
			}
			
			Debug.Log("Load SceneData.");

			foreach (GameScene gs in m_scenes.Values)
			{
				// init runs only after every scene is loaded and stored.
				gs.init();
			}
			
			return true;
		}
		
		// False when the list file holds no entries, leaving defaultScene unchanged.
		return false;
	}
	
	//----------- ILogicObject
	public string titleName { get { return "场景"; } }
	public Dictionary<string, ConditionData> conditionDict { get { return null; } }
	public Dictionary<string, FunctionData> functionDict { get { return null; } }
	
	public string getSceneName(int sceneId)
	{
		switch(sceneId)
		{
		case 1001:return "贫困家庭"; 
		case 1002:return "普通家庭"; 
		case 1003:return "富有家庭"; 
		case 1004:return "民工活动房";
		case 1005:return "小阳台公寓"; 
		case 1006:return "学士园林"; 
		case 1101:return "希望小学"; 
		case 1102:return "贵族小学"; 
		case 1103:return "幼儿园"; 
		// Ids without a fixed label fall back to the found scene's sceneName, with -1 and -2
		// resolved as in findScene(int).
		default : return findScene(sceneId).sceneName;
		}
	}
	
	public string getSceneName(GameScene gs)
	{
		switch(gs.sceneID)
		{
		    case 1001:return "贫困家庭"; 
		    case 1002:return "普通家庭"; 
		    case 1003:return "富有家庭"; 
			case 1004:return "民工活动房";
			case 1005:return "小阳台公寓"; 
			case 1006:return "学士园林"; 
		    case 1101:return "希望小学"; 
		    case 1102:return "贵族小学"; 
		    case 1103:return "幼儿园"; 
		    default : return gs.sceneName;
		}
	}
	
	public IndexNode<ILogicObject> createIndexNode()
	{
		IndexNode<ILogicObject> root = new IndexNode<ILogicObject>(titleName, this);
		foreach (GameScene gs in m_scenes.Values)
		{
			// A scene whose sceneID is 1 gets no index node.
			if (gs.sceneID == 1)
			{
				continue;
			}
			
			IndexNode<ILogicObject> node = gs.createIndexNode();
			// The node takes the label from getSceneName, which replaces the node's name.
			node.name = getSceneName(gs);
			node.setParent(root);
		}

        return root;
	}
}
