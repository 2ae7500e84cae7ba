/*
 * Groups a scene's LightController children by groupId, switches groups on or off at set game
 * times through LightSwitch listeners, and updates every light's intensity on each game-time tick.
 * init creates the main light as a child, so it must run before onGameStart. onGameStart gathers
 * the children, including inactive ones, turns them all off and registers the switches with the
 * game clock. powerOnLightData saves and restores which groups are on as a comma-separated list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LightManager : MonoBehaviour
{
    [Serializable]
    public class LightSwitch : GameWorldManager.GameTime.IGameTimeListener
    {
        public int groupId;
        public int hour;
        public int minute;
        public bool turnOn;
        [HideInInspector]
        public int sceneId;
        [HideInInspector]
        public List<LightController> lightList;

        int m_minuteKey;
        public void init(List<LightController> lights)
        {
            lightList = lights;
            // Minutes since midnight; for example, 18:30 gives 1110.
            m_minuteKey = this.hour * 60 + this.minute;
        }

        public int minuteKey
        {
            get { return m_minuteKey; }
        }

        public bool newGameActivate
        {
            get { return false; }
        }

        public void onTime(int addMinute)
        {
            if (lightList == null || lightList.Count == 0) return;
            GameWorldManager gm = GameWorldManager.instance;
            // The sound plays only when this switch's scene is the current one and the group's
            // first light is not already in the target state.
            if (gm.sceneManager.currentScene.sceneID == sceneId && lightList[0].gameLight.enabled != turnOn)
            {
                gm.playLightAudio();
            }

            foreach (LightController lc in lightList)
            {
                lc.gameLight.enabled = turnOn;
            }
        }

    }

    LightController m_mainLight;
    GameScene m_scene;

    Dictionary<int, List<LightController>> m_lightDict = new Dictionary<int, List<LightController>>();
    List<LightController> m_lightList = new List<LightController>();

    public float mainLightValue = 0.7f;
    public List<LightSwitch> lightSwitches = new List<LightSwitch>();

    public float currentMainLightValue
    {
        // Needs init to have created the main light; a disabled main light reads as 0.
        get { return m_mainLight.gameLight.enabled ? m_mainLight.gameLight.intensity : 0f; }
    }

    public string powerOnLightData
    {
        get
        {
            string data = string.Empty;
            foreach (int key in m_lightDict.Keys)
            {
                // A group counts as on if its first light is enabled. Every saved id ends with a
                // comma, for example "2,5,".
                if (m_lightDict[key][0].gameLight.enabled)
                {
                    data += key.ToString()+",";
                }
            }

            return data;
        }

        set
        {
            if (value == null || value == string.Empty) return;
            // Empty entries from the trailing comma are dropped. A non-numeric entry makes
            // Convert.ToInt32 throw, ids with no group are ignored, and groups are only ever
            // turned on here, never off.
            string[] keys = value.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);

            foreach (string key in keys)
            {
                int k = Convert.ToInt32(key);
                if (m_lightDict.ContainsKey(k))
                {
                    foreach (LightController lc in m_lightDict[k])
                    {
                        lc.gameLight.enabled = true;
                    }
                }
            }
        }
    }
	
	public bool init () 
    {
        m_scene = GetComponent<GameScene>();
        m_mainLight = PrefabFactory.instance.create<LightController>(DataPathManager.resPrefabLoadPath + "GameElement/MainLight");
        m_mainLight.transform.SetParent(transform);
        m_mainLight.lightValue = mainLightValue;

        return true;
	}

    public void onGameStart()
    {
        GameWorldManager.GameTime gameTime = GameWorldManager.instance.gameTime;

        foreach (LightController lc in GetComponentsInChildren<LightController>(true))
        {
            if (!m_lightDict.ContainsKey(lc.groupId))
            {
                m_lightDict[lc.groupId] = new List<LightController>();
            }

            lc.gameLight.enabled = false;
            m_lightDict[lc.groupId].Add(lc);
            m_lightList.Add(lc);
        }

        foreach (LightSwitch ls in lightSwitches)
        {
            // A switch whose group has no lights is neither initialised nor registered, so it
            // never fires.
            if (!m_lightDict.ContainsKey(ls.groupId)) continue;

            ls.init(m_lightDict[ls.groupId]);
            ls.sceneId = m_scene.sceneID;
            gameTime.addListener(ls);
        }
    }

    public void onGameEnded()
    {
        m_lightDict.Clear();
        m_lightList.Clear();
    }

	public void onGameTimeUpdate (float gameDeltaTime) 
    {
        foreach (LightController lc in m_lightList)
        {
            lc.onGameTimeUpdate(gameDeltaTime);
        }
	}

    public void onMinuteChanged(int addMinute)
    {


    }
}
