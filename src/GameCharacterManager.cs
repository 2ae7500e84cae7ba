/*
 * Owns the player and the table-driven NPCs. It creates each NPC once in init, then passes every
 * frame update, game-time tick, scene change and calendar notification to the player first and to
 * each NPC in creation order. init must run before the other methods, since they all use the
 * player it stores. onGameStart subscribes to the clock's year, season, day, hour and minute
 * events and adds one AutoMotionUpdater per auto-motion table row; onGameEnded releases the same
 * five handlers. Each AutoMotionUpdater checks a player condition, then edits a scene's temporary
 * goods and conditions from strings in its row.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCharacterManager : MonoBehaviour
{
    #region 类成员变量
    private Player m_player;
    /// <summary>
    /// The dictionary and the list hold the same NPCs. The dictionary gives lookup by id, and the
    /// list keeps creation order for the per-frame and notification loops.
    /// </summary>
    private Dictionary<int, Npc> m_npcDict = new Dictionary<int, Npc>();
    private List<Npc> m_npcList = new List<Npc>();
    #endregion

    #region 类属性
    public Dictionary<int, Npc> npcDict
    {
        get{ return m_npcDict; }
    }
    public List<Npc> npcList
    {
        get{ return m_npcList; }
    }
    public Player player
    {
        get{ return m_player; }
    }
    #endregion

    #region 唤醒
    /// <summary>
    /// Game-clock listener for one auto-motion table row. It applies the row's item and condition
    /// changes to a scene whenever the clock calls onTime.
    /// </summary>
    public class AutoMotionUpdater : GameWorldManager.GameTime.IGameTimeListener
    {
        private TBL_AutoMotion m_motionData;
        private int m_minuteKey;
        public bool onNewGameActivate = false;
        private Player m_player;

        public AutoMotionUpdater(TBL_AutoMotion am, Player player)
        {
            m_motionData = am;
            // The row's start time is converted to minutes since midnight. For example, 8:30 gives
            // 510.
            m_minuteKey = m_motionData.StartHour * 60 + m_motionData.StartMinute;
            m_player = player;
        }

        public int minuteKey
        {
            get { return m_minuteKey; }
        }

        public bool newGameActivate
        {
            get { return onNewGameActivate; }
        }

        /// <summary>
        /// addMinute is not used. Each call applies the whole row again.
        /// </summary>
        public void onTime(int addMinute)
        {
            addItem_Activate(m_motionData);
        }

        public void addItem_Activate(TBL_AutoMotion am)
        {
            // If the player fails the row's condition, or the scene id finds no scene, nothing is
            // applied. Otherwise four steps run in order: delete items, add items, delete
            // conditions, add conditions.
            if (!m_player.CheckCondition(am.ConditionId, 0)) return;

            GameScene scene = GameWorldManager.instance.sceneManager.findScene(am.SceneId);
            if (scene == null) return;

            if (am.DelItem != null && am.DelItem != string.Empty)
            {
                // DelItem is a ';'-separated list of three-number groups. Each group becomes
                // destroyTempGoods(first, second, third as a string).
                List<int[]> itemList = _getAddItemDatas(am.DelItem);
                foreach (int[] idArr in itemList)
                {
                    scene.destroyTempGoods(idArr[0], idArr[1], idArr[2].ToString());
                }
            }
            
            if (am.AddItem != null && am.AddItem != string.Empty)
            {
                // Each ';'-separated AddItem group reads as "permanentId,form,unit[,count]". For
                // example, "1001,2,A,3" gives createTempGoods(1001, 2, "A", 3), and with no fourth
                // field the count stays 1.
                string[] idList = am.AddItem.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string idSet in idList)
                {
                    string[] goodsIdStr = idSet.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                    
                    int permanentId = 0;
                    int form = 0;
                    string goodsFromUnit = string.Empty;
                    int count = 1;
                    bool error = false;

                    // Empty fields are dropped by RemoveEmptyEntries, so "1001,,A" splits into two
                    // parts and "A" is parsed as form. That fails the parse and logs a warning.
                    if (goodsIdStr.Length > 0 && int.TryParse(goodsIdStr[0], out permanentId))
                    {
                        if (goodsIdStr.Length > 1 && int.TryParse(goodsIdStr[1], out form))
                        {
                            if (goodsIdStr.Length > 2)
                            {
                                goodsFromUnit = goodsIdStr[2];
                                if (goodsFromUnit != string.Empty)
                                {
                                    // If the count does not parse, it falls back to 1 and the
                                    // goods are still created. The continue then skips the warning
                                    // log for that group.
                                    if (goodsIdStr.Length > 3 && !int.TryParse(goodsIdStr[3], out count))
                                    {
                                        count = 1;
                                        error = true;
                                    }
                                    scene.createTempGoods(permanentId, form, goodsFromUnit, count);
                                    continue;
                                }
                            }
                            // Reached when the unit field is missing or empty. The group is not
                            // applied and the warning is logged.
                            error = true;
                        }
                        else
                        {
                            error = true;
                        }
                    }
                    else
                    {
                        error = true;
                    }

                    if (error)
                    {
                        Debug.LogWarning("AI添加道具语句错误!:" + am.Id + am.AddItem);
                    }                    
                }
            }

            if (am.DelCondition != null && am.DelCondition != string.Empty)
            {
                List<int[]> condList = _getAddItemDatas(am.DelCondition);
                foreach (int[] condData in condList)
                {
                    scene.removeTempCondition(condData[0], condData[1], condData[2]);
                }
            }

            if (am.AddCondition != null && am.AddCondition != string.Empty)
            {
                // Each ';'-separated AddCondition group reads as "permanentId,key,value[,tips]".
                // For example, "5,3,1,hint" gives addTempCondition(5, 3, 1, "hint").
                string[] condArr = am.AddCondition.Split(new char[]{';'}, System.StringSplitOptions.RemoveEmptyEntries);
                foreach (string condStr in condArr)
                {
                    string[] condDataStr = condStr.Split(new char[] {','}, System.StringSplitOptions.RemoveEmptyEntries);
                    int permanentId = 0;
                    int condKey = 0;
                    int condValue = 0;
                    string tips = string.Empty;
                    bool error = false;

                    if (condDataStr.Length > 0 && int.TryParse(condDataStr[0], out permanentId))
                    {
                        if (condDataStr.Length > 1 && int.TryParse(condDataStr[1], out condKey))
                        {
                            if (condDataStr.Length > 2 && int.TryParse(condDataStr[2], out condValue))
                            {
                                // Tips are optional and default to an empty string.
                                if (condDataStr.Length > 3)
                                {
                                    tips = condDataStr[3];
                                }
                                scene.addTempCondition(permanentId, condKey, condValue, tips);
                            }
                            else
                            {
                                error = true;
                            }
                        }
                        else
                        {
                            error = true;
                        }
                    }
                    else
                    {
                        error = true;
                    }

                    if (error)
                    {
                        Debug.LogWarning("AI添加条件语句错误!:" + am.Id + am.AddCondition);
                    }
                }
            }
        }

        /// <summary>
        /// Parses ';'-separated groups of exactly three comma-separated integers. A group with any
        /// other part count is logged and skipped. A non-numeric part makes Convert.ToInt32 throw a
        /// FormatException.
        /// </summary>
        private List<int[]> _getAddItemDatas(string dataStr)
        {
            List<int[]> retList = new List<int[]>();
            string[] idList = dataStr.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string idSet in idList)
            {
                int[] itemIdArr = new int[3];
                string[] idStr = idSet.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                if (idStr.Length != 3)
                {
                    Debug.LogWarning("Bad Data! :" + dataStr);
                    continue; // skip it
                }

                for (int i = 0; i < 3; i++)
                {
                    itemIdArr[i] = System.Convert.ToInt32(idStr[i]);
                }
                retList.Add(itemIdArr);
            }
            return retList;
        }
    }

    /// <summary>
    /// Stores and initializes the player, then creates one NPC per table row. Calling init again
    /// only adds rows whose ids are not yet registered.
    /// </summary>
    public void init(GameWorldManager world, Player p)
    {
        m_player = p;
        m_player.init();

        // In scene maker mode no NPCs are created, so the NPC collections stay empty.
        if (world.SceneMakerMode)
        {
            return;
        }

        // 此處初始化npc
        Dictionary<int, TBL_Npc> tbls = TableDataManager<TBL_Npc>.instance.getTbls(0);
        Dictionary<int, TBL_Action> actTbls = TableDataManager<TBL_Action>.instance.getTbls(0);

        foreach (TBL_Npc tblNpc in tbls.Values)
        {
            // Rows with NpcId 0 are skipped and never become NPCs.
            if (tblNpc.NpcId == 0)
            {
                continue;
            }

            // 创建角色
            if (!m_npcDict.ContainsKey(tblNpc.NpcId))
            {
                // The ContainsKey guard creates only the first row for each NpcId. The new NPC is
                // parented under this manager's transform.
                Npc np = PrefabFactory.instance.create<Npc>(DataPathManager.resPrefabLoadPath + "Character/Npc");
                np.transform.SetParent(transform);
                np.npcData = tblNpc;
                np.cId = tblNpc.NpcId;
                np.faceId = tblNpc.FaceId;
                np.faceAgeType = tblNpc.FaceAgeType;
                // The title is shown only when the player meets the row's title condition and the
                // title is non-empty. Otherwise the name is "???".
                np.name = m_player.CheckCondition(tblNpc.TilteCondition, 0)
                          && tblNpc.Title != string.Empty ?
                          tblNpc.Title : "???";
                m_npcDict[tblNpc.NpcId] = np;
                m_npcList.Add(np);

                np.init();
                np.registerLeaveSceneEvent(_onNpcLeaveScene);
            }
        }
    }
    #endregion


    // Use this for initialization
    void Awake()
    {

    }

    /// <summary>
    /// The player always updates. An NPC updates only while its GameObject is active.
    /// </summary>
    public void update(float deltaTime)
    {
        // player
        m_player.update(deltaTime);
        
        // npcs
        for (int i = 0; i < m_npcList.Count; i++)
        {
            Npc tNpc = m_npcList[i];
            if (tNpc.gameObject.activeSelf)
            {
                tNpc.update(deltaTime);
            }
        }
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public Npc findNpc(int cId)
    {
        if (!m_npcDict.ContainsKey(cId))
        {
            return null;
        }
        return m_npcDict[cId];
    }

    /// <summary>
    /// The player follows the flag both ways. NPCs are only switched off here, and passing true
    /// does not reactivate them.
    /// </summary>
    public void setActive(bool isActive)
    {
        m_player.gameObject.SetActive(isActive);
        if (!isActive)
        {
            foreach (Npc np in m_npcList)
            {
                np.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 游戏开始 角色开始时间和场景通知
    /// </summary>
    public void onGameStart(bool isNewGame)
    {
        // 开始时间通知
        GameWorldManager.GameTime gt = GameWorldManager.instance.gameTime;
        // These five handlers must be released with the same delegates in onGameEnded.
        gt.registerYearChangedEvent(_onYearChanged);
        gt.registerSeasonChangedEvent(_onSeasonChanged);
        gt.registerDayChangedEvent(_onDayChanged);
        gt.registerHourChangedEvent(_onHourChanged);
        gt.registerMinuteChangedEvent(_onMinuteChanged);

        // 自动行动开始活动
        Dictionary<int, TBL_AutoMotion> autoMotionTbls = TableDataManager<TBL_AutoMotion>.instance.getTbls(0);
        // One listener is created per auto-motion row, and each is added to the game clock.
        foreach (TBL_AutoMotion autoMotion in autoMotionTbls.Values)
        {
            AutoMotionUpdater am = new AutoMotionUpdater(autoMotion, m_player);
            gt.addListener(am);
        }

        // 角色开始信息通知
        m_player.onGameStart(isNewGame);
        // Characters are notified only after the clock listeners are registered.
        foreach (Npc npc in m_npcList)
        {
            npc.onGameStart(isNewGame);
        }
    }

    /// <summary>
    /// 游戏结束 角色结束时间和场景通知
    /// </summary>
    public void onGameEnded()
    {
        // 结束时间通知
        GameWorldManager.GameTime gt = GameWorldManager.instance.gameTime;
        // Releases the same five handlers registered in onGameStart.
        gt.releaseYearChangedEvent(_onYearChanged);
        gt.releaseSeasonChangedEvent(_onSeasonChanged);
        gt.releaseDayChangedEvent(_onDayChanged);
        gt.releaseHourChangedEvent(_onHourChanged);
        gt.releaseMinuteChangedEvent(_onMinuteChanged);
        
        m_player.onGameEnded();
        foreach (Npc npc in m_npcList)
        {
            npc.onGameEnded();
        }
    }

    public void onGameTimeUpdate(float gameDeltaTime)
    {
        // Unlike update, this reaches every NPC, including inactive ones.
        m_player.onGameTimeUpdate(gameDeltaTime);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onGameTimeUpdate(gameDeltaTime);
        }
    }

    public void onGameSceneChanged(GameScene gs)
    {
        m_player.onSceneChanged(gs);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onSceneChanged(gs);
        }
    }

    private void _onNpcLeaveScene(Character character, GameScene target)
    {

    }

    // 时间变化通知函数
    private void _onYearChanged(int addYear)
    {
        // Each calendar handler passes the change amount to the player first, then to each NPC in
        // creation order.
        m_player.onYearChanged(addYear);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onYearChanged(addYear);
        }
    }
    private void _onSeasonChanged(int addSeason)
    {
        m_player.onSeasonChanged(addSeason);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onSeasonChanged(addSeason);
        }
    }
    private void _onDayChanged(int addDay)
    {
        m_player.onDayChanged(addDay);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onDayChanged(addDay);
        }
    }
    private void _onHourChanged(int addHour)
    {
        m_player.onHourChanged(addHour);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onHourChanged(addHour);
        }
    }
    private void _onMinuteChanged(int addMinute)
    {
        m_player.onMinuteChanged(addMinute);
        for (int i = 0; i < m_npcList.Count; i++)
        {
            m_npcList[i].onMinuteChanged(addMinute);
        }
    }
}
