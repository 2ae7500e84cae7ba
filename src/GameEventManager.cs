/*
 * Loads the event library, converts each event's configured frequency into a per-check chance, and
 * decides when events fire. Game-time callbacks (year, season, hour, minute) run the trigger
 * checks for their own list and push passing events into a pool. Each update flushes that pool
 * through priority filtering into a queue, then starts at most one queued event when none is
 * running. The event UI reports the chosen ending back to onEventEnded, which runs the ending's
 * functions, starts the class cooldown, counts the trigger in the player's flag data and raises
 * onEventResultEvent. Class cooldown timers tick down in update and are written to and read from
 * the save XML.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameLogic;


#region 游戏事件管理器

/// <summary>
/// Central event dispatcher; init must run before onGameStart, and onGameStart registers the time
/// callbacks that onGameEnded later releases.
/// </summary>
public class GameEventManager : ILogicObject
{
    #region Type

    /// <summary>
    /// 游戏事件结果回调
    /// </summary>
    public delegate void onEventResult(EventResult er, List<string> descList);

    /// <summary>
    /// 游戏事件触发回调
    /// </summary>
    public delegate void onEventTrigger(EventData ed);

    #endregion
    #region Event

    /// <summary>
    /// 事件结果回调
    /// </summary>
    public event onEventResult onEventResultEvent;

    /// <summary>
    /// 事件触发回调
    /// </summary>
    public event onEventTrigger onEventTriggerEvent;

    #endregion
    #region 变量

    //锁定线程
    public bool locked;
    //是否正在触发事件
    private bool m_onEvent;

    //场景管理器
    private GameSceneManager m_sceneManager;
    //角色对象
    private Player m_player;
    //世界时间对象
    private GameWorldManager.GameTime m_gameTime;
    //世界管理器
    private GameWorldManager m_world;
    //玩家动作控制器
    private ActionController m_playerActController;
    //事件UI
    private GameEventUI_Frame m_eventUI;

    //事件库[ID,EventData]
    private Dictionary<string, EventData> m_eventDataDict = new Dictionary<string, EventData>();
    //年检测事件列表
    private List<EventData> m_eventDataList_Year = new List<EventData>();
    //季节检测事件列表
    private List<EventData> m_eventDataList_Season = new List<EventData>();
    //小时检测事件列表
    private List<EventData> m_eventDataList_Hour = new List<EventData>();
    //分钟检测事件列表
    private List<EventData> m_eventDataList_Minute = new List<EventData>();
    //动作检测事件列表
    private List<EventData> m_eventDataList_Action = new List<EventData>();
    //新游戏触发事件列表
    private List<EventData> m_eventDataList_NewGame = new List<EventData>();

    //CD时间表[class,time]
    private Dictionary<string, float> m_classCDTimeDict = new Dictionary<string, float>();
    //分类CD计时表[class,timer]
    private Dictionary<string, float> m_CDTimerDict = new Dictionary<string, float>();
    //事件池
    private List<EventData> m_eventPool = new List<EventData>();
    //事件触发序列
    private Queue<EventData> m_triggerEvents = new Queue<EventData>();
    //随机数生成器
    private System.Random m_random;

    #endregion
    #region 属性

    /// <summary>
    /// 事件CD计时器表
    /// </summary>
    public Dictionary<string, float> CDTimerDict { get { return m_CDTimerDict; } }
    /// <summary>
    /// 事件库表[ID,事件]
    /// </summary>
    public Dictionary<string, EventData> eventDataDict { get { return m_eventDataDict; } }

    /// <summary>
    /// 事件检测触发锁
    /// </summary>
    public bool onEvent { get { return m_onEvent; } }

    #endregion

    #region 初始化方法

    /// <summary>
    /// 初始化
    /// </summary>
    public void init()
    {
        //获取引用
        m_world = GameWorldManager.instance;
        // The scene, player, clock and action controller are cached once here, so every later
        // check reads these same objects.
        m_sceneManager = m_world.sceneManager;
        m_player = m_world.player;
        m_gameTime = m_world.gameTime;
        m_playerActController = m_player.actController;
        // Subscribing here is what routes the end of every event shown in this UI back into
        // onEventEnded.
        m_eventUI = MainGame.instance.GetComponentInChildren<GameSceneStage>().gameUI.uiEvent;
        m_eventUI.onEndedEvent += onEventEnded;

        // Seeded from a fresh Guid hash, so the sequence of random draws differs on each run.
        m_random = new System.Random(Guid.NewGuid().GetHashCode());

        //获取CD时间表
        Dictionary<int, TBL_Class_Event> eventClassTbls = TableDataManager<TBL_Class_Event>.instance.getTbls();
        foreach (TBL_Class_Event tbl in eventClassTbls.Values)
        {
            // Every class named in the table gets a cooldown length of CDTime * 60 and a timer
            // starting at 0. For example, CDTime 5 gives 300, which update then counts down by
            // gameDeltaTime.
            m_classCDTimeDict[tbl.Name] = tbl.CDTime * 60;
            m_CDTimerDict[tbl.Name] = 0;
        }

        //加载事件数据
        string fileName = DataPathManager.eventData + "EventData.pkg";
        // Each loaded event is stored by id and placed in exactly one check list by its checkType;
        // a later duplicate id replaces the dictionary entry but is still added to its list.
        List<EventData> eds = BinaryData.loadDataPkg<EventData>(fileName);
        foreach (EventData ed in eds)
        {
            m_eventDataDict[ed.id] = ed;
            // An empty season list means every season, so it counts as 4.
            int seasonCount = ed.triggerCond.seasonList.Count == 0 ? 4 : ed.triggerCond.seasonList.Count;

            // weight is converted into a chance per check. The factors imply a year of 4 seasons,
            // a season of 24 hours and an hour of 60 minutes: unit 0 is per year, 1 per season, 2
            // per hour, 3 per minute. An unsupported unit only logs a warning and leaves
            // probability as loaded.
            switch (ed.checkType)
            {
                case EventCheckType.Year:
                    switch (ed.weightUnit)
                    {
                        case 0:
                            ed.probability = 1.0 / ed.weight;
                            break;
                        default:
                            Debug.LogWarning("事件检测频率单位不符！:" + ed.id);
                            break;
                    }
                    m_eventDataList_Year.Add(ed);
                    break;
                case EventCheckType.Season:
                    switch (ed.weightUnit)
                    {
                        case 0:
                            ed.probability = 1.0 / (ed.weight * 4);
                            break;
                        case 1:
                            ed.probability = 1.0 / ed.weight;
                            break;
                        default:
                            Debug.LogWarning("事件检测频率单位不符！:" + ed.id);
                            break;
                    }

                    // Chances already at 0.9 or more are left alone. Lower ones are scaled up
                    // because the event can only pass in its allowed seasons. Example: unit 0,
                    // weight 2 gives 1/8 = 0.125; with one allowed season it becomes 0.125 * 4 / 1
                    // = 0.5. The result is capped at 0.9.
                    if (ed.probability < 0.9)
                    {
                        ed.probability *= 4.0 / seasonCount;
                        if (ed.probability > 0.9) ed.probability = 0.9;
                    }

                    m_eventDataList_Season.Add(ed);
                    break;
                case EventCheckType.Hour:
                    switch (ed.weightUnit)
                    {
                        case 0:
                            ed.probability = 1.0 / (ed.weight * 24 * 4);
                            break;
                        case 1:
                            ed.probability = 1.0 / (ed.weight * 24);
                            break;
                        case 2:
                            ed.probability = 1.0 / ed.weight;
                            break;
                        default:
                            Debug.LogWarning("事件检测频率单位不符！:" + ed.id);
                            break;
                    }
                    // The chance is scaled by the hours per year over the hours the event can
                    // actually match (seasons times time-window hours), so a narrow window still
                    // averages the configured rate. Example: unit 1, weight 2 gives 1/48; a
                    // 120-minute window in all 4 seasons multiplies by 96 / (4 * 2) = 12, giving
                    // 0.25.
                    if (ed.probability < 0.9)
                    {
                        int targetIgnoreMinute = 0;
                        // An empty timeList means the whole day, so 1440 minutes.
                        if (ed.triggerCond.timeList.Count == 0) targetIgnoreMinute = 24 * 60;
                        else foreach (TimeRange tr in ed.triggerCond.timeList)
                        {
                            targetIgnoreMinute += tr.timeLength;
                        }
                        ed.probability *= (24.0 * 4 / (seasonCount * (targetIgnoreMinute / 60.0)));
                        if (ed.probability > 0.9) ed.probability = 0.9;
                    }
                    m_eventDataList_Hour.Add(ed);
                    break;
                case EventCheckType.Minute:
                    switch (ed.weightUnit)
                    {
                        case 0:
                            ed.probability = 1.0 / (ed.weight * 24 * 4 * 60);
                            break;
                        case 1:
                            ed.probability = 1.0 / (ed.weight * 24 * 60);
                            break;
                        case 2:
                            ed.probability = 1.0 / (ed.weight * 60);
                            break;
                        case 3:
                            ed.probability = 1.0 / ed.weight;
                            break;
                        default:
                            Debug.LogWarning("事件检测频率单位不符！:" + ed.id);
                            break;
                    }
                    if (ed.probability < 0.9)
                    {
                        int targetIgnoreMinute = 0;
                        if (ed.triggerCond.timeList.Count == 0) targetIgnoreMinute = 24 * 60;
                        else foreach (TimeRange tr in ed.triggerCond.timeList)
                        {
                            targetIgnoreMinute += tr.timeLength;
                        }
                        // Same rescaling in minutes. Example: unit 3, weight 100 gives 0.01; a
                        // 60-minute window over 4 seasons multiplies by 5760 / 240 = 24, giving
                        // 0.24, still under the 0.9 cap.
                        ed.probability *= (24.0 * 60 * 4 / (seasonCount * targetIgnoreMinute));
                        if (ed.probability > 0.9) ed.probability = 0.9;
                    }
                    m_eventDataList_Minute.Add(ed);
                    break;
                // Action and new-game events use the same unit table as minute events but skip
                // window rescaling, so their chance is the raw per-minute rate.
                case EventCheckType.OnAction:
                    switch (ed.weightUnit)
                    {
                        case 0:
                            ed.probability = 1.0 / (ed.weight * 24 * 4 * 60);
                            break;
                        case 1:
                            ed.probability = 1.0 / (ed.weight * 24 * 60);
                            break;
                        case 2:
                            ed.probability = 1.0 / (ed.weight * 60);
                            break;
                        case 3:
                            ed.probability = 1.0 / ed.weight;
                            break;
                        default:
                            Debug.LogWarning("事件检测频率单位不符！:" + ed.id);
                            break;
                    }
                    m_eventDataList_Action.Add(ed);
                    break;
                case EventCheckType.NewGame:
                    switch (ed.weightUnit)
                    {
                        case 0:
                            ed.probability = 1.0 / (ed.weight * 24 * 4 * 60);
                            break;
                        case 1:
                            ed.probability = 1.0 / (ed.weight * 24 * 60);
                            break;
                        case 2:
                            ed.probability = 1.0 / (ed.weight * 60);
                            break;
                        case 3:
                            ed.probability = 1.0 / ed.weight;
                            break;
                        default:
                            Debug.LogWarning("事件检测频率单位不符！:" + ed.id);
                            break;
                    }
                    m_eventDataList_NewGame.Add(ed);
                    break;
            }
        }

        Debug.Log("Load GameEvent Data.[" + eds.Count + "]");
    }

    #endregion

    #region 触发检测方法

    /// <summary>
    /// 游戏开始时
    /// </summary>
    public void onGameStart(bool isNewGame)
    {
        // These callbacks drive all timed checks from here on; onGameEnded releases the same four.
        m_world.gameTime.registerYearChangedEvent(onYearUpdate);
        m_world.gameTime.registerSeasonChangedEvent(onSeasonUpdate);
        m_world.gameTime.registerHourChangedEvent(onHourUpdate);
        m_world.gameTime.registerMinuteChangedEvent(onMinuteUpdate);

        // A new game only rolls the NewGame list. A loaded game instead replays the checks for
        // whatever time boundary the saved clock is sitting on.
        if (isNewGame)
        {
            foreach (EventData ed in m_eventDataList_NewGame)
            {
                if (_checkTriggerCondition(ed))
                {
                    pushEvent(ed);
                }
            }
        }
        else
        {
            GameWorldManager.GameTime time = m_world.gameTime;
            bool isNewYear = false, isNewSeason = false, isNewHour = false;
            // Boundaries nest: minute 0 means a new hour, hour 0 as well means a new season, and
            // season 0 as well means a new year. For example, a save at season 0, hour 0, minute 0
            // runs all four checks, while one at minute 15 runs only the minute check.
            if (time.minute == 0)
            {
                isNewHour = true;
                if (time.hour == 0)
                {
                    isNewSeason = true;
                    if (time.season == 0)
                        isNewYear = true;
                }
            }

            if (isNewYear)
                this.onYearUpdate(1);
            if (isNewSeason)
                this.onSeasonUpdate(1);
            if (isNewHour)
                this.onHourUpdate(1);
            this.onMinuteUpdate(1);
        }
    }
    /// <summary>
    /// 游戏结束时
    /// </summary>
    public void onGameEnded()
    {
        m_world.gameTime.releaseYearChangedEvent(onYearUpdate);
        m_world.gameTime.releaseSeasonChangedEvent(onSeasonUpdate);
        m_world.gameTime.releaseHourChangedEvent(onHourUpdate);
        m_world.gameTime.releaseMinuteChangedEvent(onMinuteUpdate);
        clear();
    }
    /// <summary>
    /// 清除
    /// </summary>
    public void clear()
    {
        // Both flags are cleared as well as the pool, queue and UI, so a half-shown event cannot
        // keep blocking update after a reset.
        locked = false;
        m_onEvent = false;
        m_eventPool.Clear();
        m_triggerEvents.Clear();
        m_eventUI.clear();

        // Keys are copied first because the dictionary is written while looping; classes are kept
        // and only their timers go to 0.
        List<string> keys = new List<string>(m_CDTimerDict.Keys);
        foreach (string key in keys)
        {
            m_CDTimerDict[key] = 0;
        }
    }
    /// <summary>
    /// 获取CD计时
    /// </summary>
    public float getCDTimer(EventData ed)
    {
        float value;
        // A class missing from the cooldown table reads as 0, so events of that class are never
        // held back by cooldown.
        if (!m_CDTimerDict.TryGetValue(ed.classType, out value))
            return 0;
        return value;
    }
    /// <summary>
    /// 重置CD计时
    /// </summary>
    public void resetCDTimer(EventData ed)
    {
        float value;
        // Unknown classes are ignored, leaving no timer entry for them.
        if (!m_classCDTimeDict.TryGetValue(ed.classType, out value))
            return;
        m_CDTimerDict[ed.classType] = value;
    }
    /// <summary>
    /// 查找事件
    /// </summary>
    public EventData findEvent(string id)
    {
        EventData ed;
        // Returns null when the id is unknown.
        m_eventDataDict.TryGetValue(id, out ed);
        return ed;
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void update(float gameDeltaTime)
    {
        //优先级堆栈判断
        if (m_eventPool.Count > 0)
        {
            // The pool is copied before filtering and then emptied, so all events pushed since the
            // last update are ranked against each other in one batch.
            filtrateEvents(new List<EventData>(m_eventPool.ToArray()));
            m_eventPool.Clear();
        }

        // At most one queued event starts per update, and only when no event is showing and the
        // player is not changing scene.
        if (m_triggerEvents.Count > 0 && !m_onEvent && !m_world.system.player_changeSceneLock)
        {
            EventData ed = m_triggerEvents.Dequeue();

            //触发主条件检测
            if (_checkMainConds(ed))
                triggerEvent(ed);
        }

        //更新CD计时器
        List<string> keys = new List<string>(m_CDTimerDict.Keys);
        foreach (string key in keys)
        {
            if (m_CDTimerDict[key] > 0)
            {
                // Timers count down by game time and are clamped at 0, so a positive value always
                // means the class is still cooling down.
                float value = m_CDTimerDict[key] -= gameDeltaTime;
                if (value < 0)
                    m_CDTimerDict[key] = 0;
            }
        }
    }

    /// <summary>
    /// 年检测
    /// </summary>
    public void onYearUpdate(int add)
    {
        // Each year event gets one random roll per year change; the add argument is not used here.
        for (int i = 0; i < m_eventDataList_Year.Count; i++)
        {
            EventData ed = m_eventDataList_Year[i];
            if (_checkTriggerCondition(ed))
            {
                pushEvent(ed);
            }
        }
    }
    /// <summary>
    /// 季节检测
    /// </summary>
    public void onSeasonUpdate(int add)
    {
        for (int i = 0; i < m_eventDataList_Season.Count; i++)
        {
            EventData ed = m_eventDataList_Season[i];
            if (_checkTriggerCondition(ed))
            {
                pushEvent(ed);
            }
        }
    }
    /// <summary>
    /// 小时检测
    /// </summary>
    public void onHourUpdate(int add)
    {
        for (int i = 0; i < m_eventDataList_Hour.Count; i++)
        {
            EventData ed = m_eventDataList_Hour[i];
            if (_checkTriggerCondition(ed))
            {
                pushEvent(ed);
            }
        }
    }
    /// <summary>
    /// 分钟检测
    /// </summary>
    public void onMinuteUpdate(int add)
    {
        //动作检测
        if (m_playerActController.currentAct != null)
            for (int i = 0; i < m_eventDataList_Action.Count; i++)
            {
                EventData ed = m_eventDataList_Action[i];
                // add is passed as the number of rolls, so when several minutes pass in one clock
                // step the event gets one chance per minute.
                if (_checkTriggerCondition(ed, add))
                {
                    pushEvent(ed);
                }
            }

        //分钟检测
        for (int i = 0; i < m_eventDataList_Minute.Count; i++)
        {
            EventData ed = m_eventDataList_Minute[i];
            if (_checkTriggerCondition(ed, add))
            {
                pushEvent(ed);
            }
        }
    }

    /// <summary>
    /// 获取事件触发次数
    /// </summary>
    public int getTriggerCount(string id)
    {
        CharacterFlagData.EventTriggerCount count;
        // Counts live in the player's flag data, so they belong to that character rather than to
        // this manager.
        if (m_player.flagData.eventCount.TryGetValue(id, out count))
            return count.count;
        return 0;
    }
    /// <summary>
    /// 获取事件结局触发次数
    /// </summary>
    public int getResultTriggerCount(string id, int num)
    {
        CharacterFlagData.EventTriggerCount count;
        if (m_player.flagData.eventCount.TryGetValue(id, out count))
        {
            int value;
            // num is the ending's idx as stored by onEventEnded; an unknown event or ending gives
            // 0.
            if (count.resultCount.TryGetValue(num, out value))
                return value;
            return 0;
        }
        return 0;
    }
    /// <summary>
    /// 清除事件计数
    /// </summary>
    public bool clearTriggerCount(string id)
    {
        // Removing the entry resets both the trigger count and the per-ending counts; returns
        // false if the id had none.
        return m_player.flagData.eventCount.Remove(id);
    }
    /// <summary>
    /// 压入事件
    /// </summary>
    /// <param name="ed">事件数据</param>
    /// <param name="compel">立即执行</param>
    public bool pushEvent(EventData ed, bool compel = false)
    {
        // An event already pooled or queued is refused, so each event can wait at most once at a
        // time.
        if (m_triggerEvents.Contains(ed) || m_eventPool.Contains(ed))
            return false;
        // compel skips the pool, priority filtering and the running-event check and opens the
        // event at once.
        if (compel)
        {
            triggerEvent(ed);
            return true;
        }
        m_eventPool.Add(ed);
        return true;
    }
    /// <summary>
    /// 压入事件
    /// </summary>
    /// <param name="id">事件ID</param>
    /// <param name="compel">立即执行</param>
    public bool pushEvent(string id, bool compel = false)
    {
        if (!m_eventDataDict.ContainsKey(id))
            return false;
        // Unknown ids return false without touching the pool.
        return pushEvent(m_eventDataDict[id], compel);
    }
    /// <summary>
    /// 触发游戏事件
    /// </summary>
    public void triggerEvent(EventData ed)
    {
        // Both flags stay set until the UI calls onEventEnded; while m_onEvent is true, update
        // starts no queued event.
        m_onEvent = true;
        locked = true;
        //显示开始文本
        m_eventUI.open(ed);

        if (onEventTriggerEvent != null)
            onEventTriggerEvent(ed);
    }
    /// <summary>
    /// 是否为必定触发
    /// </summary>
    private bool _isCertainlyTrigger(EventData ed)
    {
        // Treated as "always fires" from 0.999999 up, which allows for rounding in the 1.0 /
        // weight conversion.
        return ed.probability >= 0.999999;
    }
    /// <summary>
    /// 事件结束时
    /// </summary>
    /// <param name="result">选择的结局</param>
    public void onEventEnded(EventData ed, EventResult result)
    {
        // Flags are cleared first, so the next queued event can start even if the ending's
        // functions fail below.
        m_onEvent = false;
        locked = false;

        result.eventName = ed.name;

        //执行方法
        List<string> funcs = new List<string>();
        try
        {
            // The ending's functions fill funcs with description strings that are later handed to
            // onEventResultEvent.
            result.doFunctions(ref funcs);
        }
        catch (Exception e)
        {
            // On an exception, processing stops here: no cooldown starts, nothing is counted and
            // onEventResultEvent is not raised.
            Debug.LogError("事件方法运算出错! :" + ed.name + "/" + result.idx + result.name + "/" + e);
            return;
        }

        //节点计数器--------

        if (ed.priority < 10 && !_isCertainlyTrigger(ed))
            resetCDTimer(ed);
        CharacterFlagData.EventTriggerCount count;
        // The first trigger creates the count entry with count 1; later triggers increase the
        // total and the tally for the chosen ending idx.
        if (m_player.flagData.eventCount.TryGetValue(ed.id, out count))
        {
            count.count++;
            if (count.resultCount.ContainsKey(result.idx)) count.resultCount[result.idx]++;
            else count.resultCount[result.idx] = 1;
        }
        else
        {
            CharacterFlagData.EventTriggerCount c = new CharacterFlagData.EventTriggerCount(1);
            m_player.flagData.eventCount[ed.id] = c;
            count = c;
            count.resultCount[result.idx] = 1;
        }

        //event返回------
        if (onEventResultEvent != null)
            onEventResultEvent(result, funcs);
    }

    /// <summary>
    /// 事件优先级筛选
    /// </summary>
    public void filtrateEvents(List<EventData> eds)
    {
        //排序
        eds.Sort(delegate(EventData left, EventData right)
        {
            // The sign is negated so the list sorts by descending priority.
            return -left.priority.CompareTo(right.priority);
        });

        // Any priority of 10 or more counts as the top tier 10.
        int pri = eds[0].priority >= 10 ? 10 : eds[0].priority;
        // In the top tier nothing is drawn at random: every event with priority 10 or more is
        // queued in sorted order, plus any certain event below that tier.
        if (pri == 10)
        {
            //直接队列
            foreach (EventData ed in eds)
            {
                if (ed.priority >= pri || _isCertainlyTrigger(ed))
                    m_triggerEvents.Enqueue(ed);
            }
        }
        else
        {
            //取出最高优先级，进行随机抽一
            List<EventData> enqueueEds = new List<EventData>();
            // Below tier 10, the run of events sharing the highest priority is collected and
            // handed to Func.Random, and what it returns is the one queued for that tier. Example:
            // priorities 5, 5, 3 (certain), 2 queue what Func.Random picks from the two 5s, then
            // the 3.
            int index = 0;
            for (; index < eds.Count; index++)
            {
                EventData ed = eds[index];
                if (ed.priority == pri)
                {
                    enqueueEds.Add(ed);
                }
                else break;

            }
            m_triggerEvents.Enqueue(Func.Random(enqueueEds.ToArray()));

            //比最高优先级低但必定触发的也入队
            for (; index < eds.Count; index++)
            {
                EventData ed = eds[index];
                if (_isCertainlyTrigger(ed))
                    m_triggerEvents.Enqueue(ed);
            }
        }
    }

    /// <summary>
    /// 检测触发条件
    /// </summary>
    private bool _checkTriggerCondition(EventData ed, int count = 1)
    {
        // The checks run from cheapest to dearest: duplicates, the maximum count, cooldown, the
        // random roll, and finally the world conditions.
        if (m_eventPool.Contains(ed) || m_triggerEvents.Contains(ed))
            return false;

        //最大触发次数
        if (ed.maxCount > 0 && getTriggerCount(ed.id) >= ed.maxCount)
            return false;

        if (getCDTimer(ed) > 0)
        {
            // Cooldown only blocks minute, hour and action events; year, season and new-game
            // events ignore it, as do events with priority 10 or more and certain ones.
            if (ed.checkType == EventCheckType.Minute ||
                 ed.checkType == EventCheckType.Hour ||
                ed.checkType == EventCheckType.OnAction)
            {
                if (ed.priority < 10 && !_isCertainlyTrigger(ed))
                    return false;
            }
        }

        //概率判断
        bool pass = false;
        // The event passes if any of count draws succeeds, so with p = 0.1 and count 3 the chance
        // is 1 - 0.9^3 = 0.271.
        for (int i = 0; i < count; i++)
        {
            if (m_random.NextDouble() <= ed.probability)
            {
                pass = true;
                break;
            }
        }
        if (!pass)
            return false;

        return _checkMainConds(ed);
    }
    /// <summary>
    /// 事件主条件检测
    /// </summary>
    private bool _checkMainConds(EventData ed)
    {
        //场景检测
        if (!_checkScene(ed.triggerCond.sceneList))
            return false;

        //年龄检测
        if (!_checkAge(ed.triggerCond.ageRangeList))
            return false;

        //季节检测
        if (!_checkSeason(ed.triggerCond.seasonList))
            return false;

        //时间段检测
        if (!_checkTime(ed.triggerCond.timeList))
            return false;

        // With no condition sets, passing scene, age, season and time is enough.
        if (ed.triggerCond.condSetList.Count == 0) return true;

        // In main/sub mode both the first and the second set must pass, so the list needs at least
        // two entries; otherwise any single passing set is enough.
        if (ed.triggerCond.isMainSubCondtionSet)
        {
            return ed.triggerCond.condSetList[0].check()
               && ed.triggerCond.condSetList[1].check();
        }
        else
        {
            foreach (ConditionSet cs in ed.triggerCond.condSetList)
            {
                if (cs.check())
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 场景检测
    /// </summary>
    private bool _checkScene(List<int> sceneList)
    {
        // In this and the other list checks, an empty list means no restriction.
        if (sceneList.Count == 0)
            return true;
        int sceneId = m_sceneManager.currentScene.sceneID;
        foreach (int tarId in sceneList)
        {
            // Positive ids match the current scene directly; -1 stands for the player's home and
            // -2 for the player's school, and any other value of 0 or below never matches.
            if (tarId > 0)
            {
                if (tarId == sceneId) return true;
            }
            else
            {
                if (tarId == -1 && m_player.homeId == sceneId) return true;
                if (tarId == -2 && m_player.schoolId == sceneId) return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 年龄检测
    /// </summary>
    private bool _checkAge(List<AgeRange> arList)
    {
        if (arList.Count == 0)
            return true;
        // Age is truncated to a whole number, and both range ends are inclusive.
        int age = (int)m_player.info.Age.value;
        foreach (AgeRange ar in arList)
        {
            if (age >= ar.from && age <= ar.to)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 季节检测
    /// </summary>
    private bool _checkSeason(List<int> seasonList)
    {
        if (seasonList.Count == 0)
            return true;
        int season = m_gameTime.season;
        foreach (int s in seasonList)
        {
            if (s == season)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 时间段检测
    /// </summary>
    private bool _checkTime(List<TimeRange> trList)
    {
        if (trList.Count == 0)
            return true;
        foreach (TimeRange tr in trList)
        {
            // Each range's bounds are given to m_world.inTimeRange; matching any one range is
            // enough.
            if (m_world.inTimeRange(tr.fromHour, tr.fromMinute, tr.toHour, tr.toMinute))
            {
                return true;
            }
        }
        return false;
    }

    #endregion
    #region 存档方法

    /// <summary>
    /// 存档
    /// </summary>
    public void xml_save(System.Xml.XmlTextWriter xWriter)
    {
        // Only cooldown timers are saved, as an EventManager element with a num count and one
        // class element per class name and timer.
        xWriter.WriteStartElement("EventManager");
        xWriter.WriteAttributeString("num", m_CDTimerDict.Count.ToString());
        foreach (KeyValuePair<string, float> kv in m_CDTimerDict)
        {
            xWriter.WriteStartElement("class");
            xWriter.WriteAttributeString("name", kv.Key);
            xWriter.WriteAttributeString("timer", kv.Value.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();
    }
    /// <summary>
    /// 读档
    /// </summary>
    public void xml_load(System.Xml.XmlReader xReader)
    {
        Func.xmlReadToNextElement(xReader);
        // num drives how many class elements are read, so it must match the number that follow.
        int num = int.Parse(xReader.GetAttribute("num"));
        for (int i = 0; i < num; i++)
        {
            Func.xmlReadToNextElement(xReader);
            string className = xReader.GetAttribute("name");
            // Names not in the current cooldown table are skipped, and classes missing from the
            // save keep their current timers.
            if (m_CDTimerDict.ContainsKey(className))
                m_CDTimerDict[className] = float.Parse(xReader.GetAttribute("timer"));
        }
    }

    #endregion


    public string titleName
    {
        get { return "事件"; }
    }

    public IndexNode<ILogicObject> createIndexNode()
    {
        // Registers this manager under the title "事件" so the logic system can call its conditions
        // and functions.
        return new IndexNode<ILogicObject>(titleName, this);
    }

    #region Logic

    public const string NAME_COND_Triggered = "已触发";
    public const string NAME_COND_NotTrigger = "未触发";
    public const string NAME_COND_ResultTriggered = "已触发结局";
    public const string NAME_COND_ResultNotTrigger = "未触发结局";

    public const string NAME_FUNC_Trigger = "触发";
    public const string NAME_FUNC_ClearCount = "重置计数";

    /// <summary>
    /// Static tables shared by all instances. Each condition casts its target to GameEventManager
    /// and reads the player's trigger counts, where count &gt; 0 means triggered and &lt;= 0 means
    /// not.
    /// </summary>
    public static Dictionary<string, GameLogic.ConditionData> _condDict = new Dictionary<string, ConditionData>()
    {
        {NAME_COND_Triggered, 
        new ConditionData(NAME_COND_Triggered, ValueArgs.Type.String,
        new List<GameLogic.ArgsInputType>(){ GameLogic.ArgsInputType.Event, },
        delegate(ILogicObject target, GameLogic.ValueArgs args){
            return (target as GameEventManager).getTriggerCount(args.str) > 0;
        },string.Empty,false)},

        {NAME_COND_NotTrigger, 
        new ConditionData(NAME_COND_NotTrigger, ValueArgs.Type.String, 
        new List<GameLogic.ArgsInputType>(){ GameLogic.ArgsInputType.Event, },
         delegate(ILogicObject target, GameLogic.ValueArgs args){
          return (target as GameEventManager).getTriggerCount(args.str) <= 0;
        },string.Empty,false )},

        {NAME_COND_ResultTriggered, 
        new ConditionData(NAME_COND_ResultTriggered, ValueArgs.Type.StrValue, 
        new List<GameLogic.ArgsInputType>(){ GameLogic.ArgsInputType.Event, GameLogic.ArgsInputType.Int, }, 
         delegate(ILogicObject target, GameLogic.ValueArgs args){
            // args.value is cast to int and used as the ending idx.
            return (target as GameEventManager).getResultTriggerCount(args.str,(int)args.value) > 0;
        },                                                                                                         "已触发[0]结局[1]",false )},

         {NAME_COND_ResultNotTrigger, 
        new ConditionData(NAME_COND_ResultNotTrigger, ValueArgs.Type.StrValue, 
        new List<GameLogic.ArgsInputType>(){ GameLogic.ArgsInputType.Event, GameLogic.ArgsInputType.Int, },
         delegate(ILogicObject target, GameLogic.ValueArgs args){
            return (target as GameEventManager).getResultTriggerCount(args.str,(int)args.value) <= 0;
        },                                                                                                            "未触发[0]结局[1]",false)},
    };

    public static Dictionary<string, GameLogic.FunctionData> _funcDict = new Dictionary<string, GameLogic.FunctionData>()
    {
        {NAME_FUNC_Trigger, new GameLogic.FunctionData(NAME_FUNC_Trigger,GameLogic.ValueArgs.Type.String,
        new List<GameLogic.ArgsInputType>(){ GameLogic.ArgsInputType.Event },
        delegate(ILogicObject target, GameLogic.ValueArgs args, int count, GameLogic.FunctionEntry buf)
        {
            // Pushes the event without compel, so it still goes through the pool and priority
            // filtering; returns false for an unknown id or one already waiting.
            return (target as GameEventManager).pushEvent(args.str);
        },string.Empty,false)},

        {NAME_FUNC_ClearCount, new GameLogic.FunctionData(NAME_FUNC_ClearCount,GameLogic.ValueArgs.Type.String,
        new List<GameLogic.ArgsInputType>(){ GameLogic.ArgsInputType.Event, },
        delegate(ILogicObject target, GameLogic.ValueArgs args, int count, GameLogic.FunctionEntry buf)
        {
            // Returns false when the event had no recorded count.
            return (target as GameEventManager).clearTriggerCount(args.str);
        },string.Empty,false)},
    };
    public Dictionary<string, GameLogic.ConditionData> conditionDict
    {
        // Both properties return the static tables, so every instance exposes the same conditions
        // and functions.
        get { return _condDict; }
    }
    public Dictionary<string, GameLogic.FunctionData> functionDict
    {
        get { return _funcDict; }
    }

    #endregion
}

#endregion
