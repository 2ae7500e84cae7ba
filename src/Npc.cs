/*
 * Runs a scheduled non-player character: at game start it gathers the TBL_AutoMotion rows whose
 * NpcId equals cId, sorts them by start time and picks the entry that covers the current game time
 * and whose condition the player meets. As game time passes, _onGameTimeUpdate counts down to the
 * next entry, _updateNextMotion moves the index, and _onMotionChanged uses m_motionState to show
 * the NPC, start a fixed or random action on goods, or walk it to the scene gateway to leave. An
 * action is started in two steps: the NPC books a place on goods and walks there, and onEnterGoods
 * then starts the stored m_targetAction and pushes any PushActionData. PushActionData adds extra
 * action options to named goods while a schedule entry is active. The class also builds features
 * from table data, speaks MBTI-filtered reactions near the player, and saves and loads its info,
 * talk flag and features as XML.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Most calls into this class come from the Character base and from goods callbacks, and the
/// schedule fields below are only meaningful after onGameStart has filled m_motionList.
/// </summary>
public class Npc : Character
{
    /// <summary>
    /// Idle means the NPC is hidden or not yet acting in the current scene, CertainAction and
    /// RandomAction mean it follows an entry with a nonzero or zero DoActionClassId, and LeaveScene
    /// means it is walking to the gateway.
    /// </summary>
    public enum MotionState
    {
        Idle = 0,
        CertainAction,
        RandomAction,
        LeaveScene
    }

    //ゲーム開始時設定
    public List<Goods.ActPart> actPartList = new List<Goods.ActPart>();

    //常数
    private const int minRandomActTime = 800;

    //動作スケジュール
    private List<TBL_AutoMotion> m_motionList = new List<TBL_AutoMotion>();

    /// <summary>
    /// Copy of m_currentMotionIdx refreshed on every game-time tick; nothing in this class reads it
    /// back.
    /// </summary>
    public int currentMotion;

    //Private型変数
    private List<Feature> m_featureList = new List<Feature>();
    private List<ActionOption> m_actOptionList = new List<ActionOption>();
    private List<Character> m_userList = new List<Character>();

    /// <summary>
    /// Copy of m_motionState refreshed on every game-time tick, so setting it from outside has no
    /// effect on behaviour.
    /// </summary>
    public MotionState motionState;

    //基本情報
    public NpcData info;

    public int level;
    /// <summary>
    /// Running total of feature levels: addFeature adds a positive feature's level and subtracts a
    /// negative one's, and removeFeature undoes that change.
    /// </summary>
    private int m_level;
    /// <summary>
    /// The info object captured in init, which _onResetInfo puts back into info.
    /// </summary>
    private NpcData m_defaultInfo;
    /// <summary>
    /// State that drives _onMotionChanged, _onStopActEx, the goods booking callbacks and
    /// _onSceneChanged.
    /// </summary>
    private MotionState m_motionState;


    //各種の状態
    private bool[] m_reactFlag = new bool[4];
    /// <summary>
    /// Created in init before base.init runs; every action start and stop in this class goes
    /// through it.
    /// </summary>
    private NpcActionController m_actController;
    /// <summary>
    /// Table row whose FeatureList string _onResetInfo parses into features.
    /// </summary>
    private TBL_Npc m_npcData;
    /// <summary>
    /// Push data for the current schedule entry; it is replaced or cleared through
    /// _clearPushActData so the previous goods stop pushing first.
    /// </summary>
    private PushActionData m_currentPushActData;

    /// <summary>
    /// Action to start once the NPC reaches the booked goods; onEnterGoods hands it to the action
    /// controller.
    /// </summary>
    private Action m_targetAction;
    /// <summary>
    /// Game seconds left for the current random action; it only counts down while above zero, and
    /// reaching zero requests a schedule re-run.
    /// </summary>
    private float m_randomActTimer;

    /// <summary>
    /// Index into m_motionList of the entry in force; reads of m_motionList at this index assume
    /// the list is not empty.
    /// </summary>
    private int m_currentMotionIdx;
    /// <summary>
    /// Index of the entry due after the current one; it wraps to 0 after the last entry.
    /// </summary>
    private int m_nextMotionIdx;

    /// <summary>
    /// Game seconds until the entry at m_nextMotionIdx starts; it goes negative when a tick
    /// overshoots the start.
    /// </summary>
    private float m_nextMotionTimer;

    /// <summary>
    /// Set when the current entry must be applied again; _onGameTimeUpdate delays the call to
    /// _onMotionChanged by one tick through m_needUpdateMotionFlag.
    /// </summary>
    private bool m_needUpdateMotion;
    /// <summary>
    /// Tick counter for a pending request; it is reset only when it reaches 2, so a request cleared
    /// elsewhere can leave it at 1 and the next request then fires on the following tick.
    /// </summary>
    private int m_needUpdateMotionFlag;

    /// <summary>
    /// True once the current entry's SayWord has been spoken; cleared when the schedule index
    /// changes and stored in save data.
    /// </summary>
    private bool m_currentMotionTalkFlag;

    //初期化フラグ
    private bool m_initialized;

    //特殊処理が必要な時半初期化するフレーグ
    private bool m_onGameStartReloadMotion;


    //NpcData専用Attribute
    public TBL_Npc npcData
    {
        // Plain accessor for the table row used by _onResetInfo.
        get { return m_npcData; }
        set { m_npcData = value; }
    }

    //行為可能リストを取得する
    public override List<Feature> features
    {
        get { return m_featureList; }
    }

    public override List<ActionOption> actOptions
    {
        // Push options are visible only while the push data exists and is pushing; otherwise a new
        // empty list is returned on each read.
        get { return m_currentPushActData == null || !m_currentPushActData.onPush ? new List<ActionOption>() : m_currentPushActData.actOptList; }
    }

    public override MBTI_Data mbti
    {
        get
        {
            // Builds a new MBTI_Data from the four axis values in info on every read.
            return new MBTI_Data(info.IE, info.SN, info.FT, info.PJ);
        }
    }

    public override ActionController actController
    {
        get { return m_actController; }
    }

    public override bool canAct(ActionOption ao)
    {
        // int.Parse throws if the option's actionId is not a whole number.
        int actId = int.Parse(ao.actionId);
        if (actId == (int)ActionId.Sleep)
        {
            // Sleep is allowed only when the special place of the goods is assigned to this NPC's
            // cId.
            if ((ao.ownerPart as Goods).speciaPlace.userId != cId)
            {
                return false;
            }
        }
        else if (actId == (int)ActionId.Meal || actId == (int)ActionId.WithKid)
        {
            // Meal and WithKid are refused when the place is staffed (not unmanned) but nobody
            // stands at its user place; every other action is allowed.
            Goods g = ao.ownerPart as Goods;
            if (!g.speciaPlace.unmanned && g.speciaPlace.userPlace.user == null)
            {
                return false;
            }
            return true;
        }
        return true;
    }

    //所在するシーンを取得する
    public override GameScene locatedScene
    {
        get
        {
            // Reports the scene of the current schedule entry, not the scene the GameObject is in;
            // null when the NPC has no schedule.
            if (m_motionList.Count == 0)
            {
                return null;
            }
            // Looks up the scene by the entry's SceneId through the scene manager.
            return GameWorldManager.instance.sceneManager.findScene(m_motionList[m_currentMotionIdx].SceneId);
        }
    }

    //プレーヤー専用Attribute
    //保存と読み込むため
    public override object tempData
    {
        // Exposes info for saving; the setter stores null when the value is not an NpcData.
        get
        {
            return info;
        }
        set
        {
            info = value as NpcData;
        }
    }

    /// <summary>
    /// Reads straight from info, so it follows whatever info currently holds.
    /// </summary>
    public override int homeId
    {
        get { return info.homeId; }
    }

    public override int schoolId
    {
        get { return info.schoolId; }
    }

    public override int companyId
    {
        get { return info.companyId; }
    }

    //EX関数
    public override void init()
    {
        // Keeps the starting info so _onResetInfo can restore it.
        m_defaultInfo = info;
        m_actController = new NpcActionController(this);

        // The action controller already exists when base.init runs, so base code can use
        // actController.
        base.init();
        // A very large countdown so no schedule switch fires before onGameStart sets a real one.
        m_nextMotionTimer = 100000000;
    }

    public override void onGameStart(bool isNewGame)
    {
        // Base setup runs first; the schedule is then rebuilt from scratch on every call.
        base.onGameStart(isNewGame);

        //setup motion
        m_motionList.Clear();
        // Only rows whose NpcId equals this character's cId become its schedule.
        Dictionary<int, TBL_AutoMotion> amTbls = TableDataManager<TBL_AutoMotion>.instance.getTbls();
        foreach (TBL_AutoMotion am in amTbls.Values)
        {
            if (am.NpcId == cId)
            {
                m_motionList.Add(am);
            }
        }

        //動作のスケジュールを時間で並べ替える
        m_motionList.Sort(new MotionSortComparer());

        // Current game hour and minute are read here, though the search below uses gw.inTimeRange.
        GameWorldManager gw = GameWorldManager.instance;
        int currentHour = gw.gameTime.hour;
        int currentMinute = gw.gameTime.minute;
        m_nextMotionIdx = 0;
        m_currentMotionIdx = 0;

        // With zero or one entry both indexes stay 0; otherwise search for the entry whose window
        // runs from its start to the next entry's start.
        if (m_motionList.Count > 1)
        {
            // For example, with entries at 8:00, 12:00 and 18:00 and a time of 13:30, the loop
            // stops at i = 1 with next = 2; if no window matches, it ends on the last entry with
            // next = 0.
            for (int i = 0; i < m_motionList.Count; i++)
            {
                m_currentMotionIdx = i;
                m_nextMotionIdx = i + 1;
                if (m_nextMotionIdx >= m_motionList.Count)
                {
                    m_nextMotionIdx = 0;
                }

                if (gw.inTimeRange(m_motionList[m_currentMotionIdx].StartHour,
                                    m_motionList[m_currentMotionIdx].StartMinute,
                                    m_motionList[m_nextMotionIdx].StartHour,
                                    m_motionList[m_nextMotionIdx].StartMinute))
                {
                    break;
                }
            }

            // Walks backwards from the found entry, wrapping past index 0, to the nearest entry
            // whose ConditionId the player satisfies; m_nextMotionIdx is left as the search set
            // it.
            for (int i = 0; i < m_motionList.Count;i++ )
            {
                int motionIdx = m_currentMotionIdx - i;
                if (motionIdx < 0) motionIdx += m_motionList.Count;
                if (gw.player.CheckCondition(m_motionList[motionIdx].ConditionId))
                {
                    m_currentMotionIdx = motionIdx;
                    break;
                }
            }

        }
        // Starts hidden and Idle; _tryRestoreMotion shows the NPC only if its entry is in the
        // current scene.
        m_motionState = MotionState.Idle;
        gameObject.SetActive(false);

        // Seconds until the next entry starts, measured from the current game time.
        m_nextMotionTimer = _getMotionTime(m_nextMotionIdx);

        // Places the NPC directly at its action without walking; when the entry belongs to another
        // scene the NPC stays hidden.
        if (!_tryRestoreMotion(true))
        {
            gameObject.SetActive(false);
        }
        // From here on _onSceneChanged reacts to scene changes.
        m_initialized = true;
    }

    //時間が経つごとに実行される関数
    protected override void _onUpdate(float deltaTime)
    {
        // Deferred restore set by _tryRestoreMotion when the fixed action could not be built
        // during onGameStart; it is retried once on the first frame update.
        if (m_onGameStartReloadMotion)
        {
            m_onGameStartReloadMotion = false;
            _tryRestoreMotion(false);
        }
        // Checks reactions every frame against the current schedule entry.
        _updateReaction(m_motionList[m_currentMotionIdx]);
    }

    protected override void _onGameTimeUpdate(float gameDeltaTime)
    {
        // Mirrors private state into the public fields for display.
        motionState = m_motionState;
        currentMotion = m_currentMotionIdx;

        // Passes the overshoot on, for example a timer of 0.5 and a tick of 2 give -1.5, so
        // _updateNextMotion receives 1.5.
        m_nextMotionTimer -= gameDeltaTime;
        if (m_nextMotionTimer <= 0)
        {
            _updateNextMotion(-m_nextMotionTimer);
        }

        // When the random action's time runs out, request a schedule re-run so a new action is
        // chosen.
        if (m_randomActTimer > 0)
        {
            m_randomActTimer -= gameDeltaTime;
            if (m_randomActTimer <= 0)
            {
                m_randomActTimer = 0;
                m_needUpdateMotion = true;
            }
        }

        // A pending request is counted on each tick; with the counter at 0, the tick that sets the
        // request counts 1 and _onMotionChanged runs on the next tick.
        if (m_needUpdateMotion)
        {
            m_needUpdateMotionFlag++;
        }

        if (m_needUpdateMotionFlag >= 2)
        {
            m_needUpdateMotionFlag = 0;
            if (m_needUpdateMotion)
            {
                // Re-applies the current entry, which may start a new action, leave the scene or
                // show the NPC.
                _onMotionChanged(m_currentMotionIdx);
            }
        }
    }

    public override void onActionStart(Character user, Action act)
    {
        // Callbacks for the NPC's own actions are ignored; only other characters using this NPC
        // are tracked.
        if (user == this) return;
        // Users are recorded so _onPushActionEnded can stop their actions when the push data ends.
        m_userList.Add(user);
        // Clears the user's queued random words, then queues the hard-act refusal word when the
        // checker reports one.
        user.clearRandomWordQueue();
        if (act.checker.unusableHardAct)
        {
            user.addRandomWordQueue(act.checker.unusableWord);
        }
    }
    public override void onActionDoing(Character user, Action act) 
    {
        if (user == this) return;
    }
    /// <summary>
    /// Forgets the user once its action on this NPC ends.
    /// </summary>
    public override void onActionEnd(Character user, Action act, ActionController.ActionEndType endType) 
    {
        if (user == this) return;
        m_userList.Remove(user);
    }

    public override void onActionConditionFailed(Character user, Action act)
    {
        if (user == this) return;
        // Only the player gets a spoken reply when an action's condition fails, passing 1 as the
        // last argument.
        if (user is Player)
        {
            user.sayWordWithRandomWordQueue((int)EventType.Meet_Unavailable_Act, 1d);
        }
    }

    public override void onActionHardDoing(Character user, Action act)
    {
        if (user == this) return;
        // Any other character doing a hard action here may comment, with 0.08 as the last argument
        // instead of 1.
        user.sayWordWithRandomWordQueue((int)EventType.Meet_Unavailable_Act, 0.08);
    }

    //フィチャを追加する
    public override bool addFeature(string featureId, int lv)
    {
        // Feature ids are unique; a duplicate id is refused and leaves the list and m_level
        // unchanged.
        foreach (Feature f in m_featureList)
        {
            if (f.id == featureId) return false;
        }
        Feature feature = new Feature(featureId, lv , false);
        if (feature != null)
        {
            m_featureList.Add(feature);
            // Negative features lower m_level, and removeFeature undoes the same change.
            m_level += (feature.negative) ? -feature.level : feature.level;
            return true;
        }
        return false;
    }

    public override bool removeFeature(string featureId)
    {
        // Removes the match nearest the end and reverses the level change that addFeature made for
        // it.
        for (int i = m_featureList.Count - 1; i >= 0; i--)
        {
            Feature feature = m_featureList[i];
            if (feature.id == featureId)
            {
                m_featureList.RemoveAt(i);
                m_level -= feature.negative ? -feature.level : feature.level;
                return true;
            }
        }

        return false;
    }

    //Function

    private void _onPushActionEnded()
    {
        // Stops every recorded user's action as GoodsUseUp; going backwards keeps the indexes
        // valid if stopping removes the user through onActionEnd.
        for (int i = m_userList.Count - 1; i >= 0; i--)
        {
            m_userList[i].actController.stopAction(ActionController.ActionEndType.GoodsUseUp, true);
        }
    }

    private void _updateNextMotion(float gameDeltaTime)
    {
        //なぜ条件判断するかというと、フレーム間のゲーム時間進行は1に対して、スケジュールの一番短い単位は1分だからです。
        if (m_motionList.Count <= 1)
        {
            // With one entry or none the schedule repeats daily: the same entry is re-applied and
            // the timer set to a day (86400 seconds) minus the overshoot.
            m_needUpdateMotion = true;
            m_nextMotionTimer = 86400 - gameDeltaTime;
        }
        else
        {
            // An entry whose condition the player fails is skipped: the index still advances, but
            // the current entry stays in force.
            if (GameWorld.Player.CheckCondition(m_motionList[m_nextMotionIdx].ConditionId))
            {
                // The SayWord line may be spoken again only when the entry actually changes.
                if (m_currentMotionIdx != m_nextMotionIdx)
                {
                    m_currentMotionTalkFlag = false;
                }

                m_currentMotionIdx = m_nextMotionIdx;
                m_needUpdateMotion = true;
            }

            m_nextMotionIdx++;
            if (m_nextMotionIdx >= m_motionList.Count)
            {
                m_nextMotionIdx = 0;
            }

            // Both the helper and this line account for the overshoot, so the net value is next
            // start minus current time; for example, a start at 12:30 at 12:00 with an overshoot
            // of 5 gives 1805 - 5 = 1800.
            m_nextMotionTimer = _getMotionTime(m_nextMotionIdx, gameDeltaTime) - gameDeltaTime;
            if (m_nextMotionTimer <= 0)
            {
                // Entries already due, such as ones sharing a start time, are processed in the
                // same call.
                _updateNextMotion(-m_nextMotionTimer);
            }
        }

    }

    protected override void _onResetInfo()
    {
        // Scene changes are ignored until onGameStart sets this again.
        m_initialized = false;
        m_motionState = MotionState.Idle;
        gameObject.SetActive(false);
        m_randomActTimer = 0;
        m_currentMotionIdx = 0;
        m_nextMotionIdx = 0;
        m_nextMotionTimer = 0;
        m_targetAction = null;
        // Restores the info captured in init.
        this.info = m_defaultInfo;

        // Reactions may be spoken again after a reset.
        m_reactFlag[0] = m_reactFlag[1] = m_reactFlag[2] = m_reactFlag[3] = false;
        m_needUpdateMotion = false;

        m_currentMotionTalkFlag = false;

        // Each configured ActPart becomes an ActionOption owned and managed by this NPC.
        foreach (Goods.ActPart act in actPartList)
        {
            m_actOptionList.Add(new ActionOption(act.actionId, this, this, act));
        }

        // Features are rebuilt from the table string; m_level starts from 0 before the groups are
        // read.
        m_level = 0;
        m_featureList.Clear();
        // Groups sit in braces and each has three bracketed parts: count, "min,max" stars and
        // comma-separated types; for example "{[2][1,3][4,5]}" becomes "[2][1,3][4,5]" and then
        // "2", "1,3" and "4,5".
        string[] featureArr = m_npcData.FeatureList.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);
        if (featureArr.Length > 0)
        {
            FeatureFactory ff = FeatureFactory.instance;

            foreach (string featureGroup in featureArr)
            {
                string[] envFeature = featureGroup.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
                // A group that does not split into exactly three parts is logged and skipped.
                if (envFeature.Length == 3)
                {
                    int featureNum;
                    if (!int.TryParse(envFeature[0], out featureNum))
                    {
                        Debug.LogWarning("Npc FeatureList Format Is Wrong!:/TBL_Npc:" + m_npcData.NpcId);
                        continue;
                    }

                    // The star part must hold exactly two whole numbers, the minimum and the
                    // maximum.
                    string[] star = envFeature[1].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    
                    if (star.Length != 2)
                    {
                        Debug.LogWarning("Npc FeatureList Format Is Wrong!:/TBL_Npc:" + m_npcData.NpcId);
                        continue;
                    }

                    int minStar;
                    if (!int.TryParse(star[0], out minStar))
                    {
                        Debug.LogWarning("Npc FeatureList Format Is Wrong!:/TBL_Npc:" + m_npcData.NpcId);
                        continue;
                    }

                    int maxStar;
                    if (!int.TryParse(star[1], out maxStar))
                    {
                        Debug.LogWarning("Npc FeatureList Format Is Wrong!:/TBL_Npc:" + m_npcData.NpcId);
                        continue;
                    }

                    List<int> tp = new List<int>();
                    bool formatIsRight = true;
                    // Every type must parse as a whole number; one bad value drops the whole
                    // group.
                    string[] tpTypes = envFeature[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string tpType in tpTypes)
                    {
                        int tpTypeNum;
                        if (!int.TryParse(tpType, out tpTypeNum))
                        {
                            formatIsRight = false;
                            break;
                        }
                        tp.Add(tpTypeNum);
                    }

                    if (!formatIsRight)
                    {
                        Debug.LogWarning("Npc FeatureList Format Is Wrong!:/TBL_Npc:" + m_npcData.NpcId);
                        continue;
                    }

                    // The out argument assigns m_level on each call, so after the loop it holds
                    // the value from the last group built.
                    m_featureList.AddRange(ff.buildRandomFeatures(out m_level, featureNum, minStar, maxStar, tp));
                }
                else
                {
                    Debug.LogWarning("Npc FeatureList Format Is Wrong!:/TBL_Npc:" + m_npcData.NpcId);
                }
            }
        }
    }

    private void _leaveCurrentScene()
    {
        // Set first, so later stop callbacks treat the NPC as leaving and do not request a
        // schedule re-run.
        m_motionState = MotionState.LeaveScene;
        // Drops any booked place before heading to the gateway.
        cancelBook();
        if (m_actController.currentAct != null)
        {
            // An action on a Gateway means the NPC is already leaving, so nothing more is done.
            if (m_actController.currentAct.ownerPart is Gateway)
            {
                return;
            }
            else
            {
                // Any other action is stopped before the walk to the gateway.
                m_actController.stopAction(ActionController.ActionEndType.ActEnd, true);
            }
        }

        // Uses the current scene's gateway; without a gateway or a LeaveScene option only a
        // warning is logged and the state stays LeaveScene.
        Goods gateWay = GameWorldManager.instance.sceneManager.currentScene.gateway;
        if (gateWay != null)
        {
            ActionOption leaveActOpt = gateWay.getActOpt(((int)ActionId.LeaveScene).ToString());
            if (leaveActOpt != null)
            {
                // The leave action is stored and started by onEnterGoods when the NPC reaches the
                // booked gateway place.
                m_targetAction = leaveActOpt.createAction(gateWay);
                moveTo(gateWay.bookPlace(this));
            }
            else
            {
                Debug.LogWarning("Npc场景切换未知错误.");
            }
        }
        else
        {
            Debug.LogWarning("Npc场景切换未知错误.");
        }
    }

    private bool _tryToDoAction(TBL_AutoMotion am)
    {
        // Drops any earlier booking before choosing a new target.
        cancelBook();

        Goods targetGoods;
        ActionOption actOpt = _createActOptByMotion(am, out targetGoods);

        Action act = actOpt == null ? null : actOpt.createAction(targetGoods);

        // False lets _doAction fall back to a random action.
        if (act == null)
        {
            return false;
        }

        if (m_actController.currentAct != null)
        {
            // The NPC is already doing this exact action, so only the push data is refreshed and
            // pushed.
            if (m_actController.currentAct == act)
            {
                if (am.AddAction != string.Empty)
                {
                    _clearPushActData();
                    m_currentPushActData = new PushActionData(this, am);
                    m_currentPushActData.push();
                }
                return true;
            }
            else if (m_actController.currentAct.managerPart == act.managerPart)
            {
                m_actController.stopAction(ActionController.ActionEndType.ActEnd, false);
                actController.doAction(act, true);
                if (am.AddAction != string.Empty)
                {
                    _clearPushActData();
                    m_currentPushActData = new PushActionData(this, am);
                    m_currentPushActData.push();
                }
                return true;
            }
            else
            {
                // An action on other goods is stopped before walking to the new target.
                m_actController.stopAction(ActionController.ActionEndType.ActEnd, true);
            }
        }

        // Push data is created but not pushed yet; onEnterGoods pushes it when the NPC arrives.
        if (am.AddAction != string.Empty)
        {
            _clearPushActData();
            m_currentPushActData = new PushActionData(this, am);
        }

        m_targetAction = act;

        if (act.managerPart is Goods)
        {
            // Books a place on the goods (the second argument is true only for Sleep) and walks
            // there; the action starts in onEnterGoods.
            moveTo((act.managerPart as Goods).bookPlace(this, act.data.ActionId == (int)ActionId.Sleep ? true : false));
        }

        return true;
    }

    private bool _tryToDoRandomAction(TBL_AutoMotion am)
    {
        cancelBook();

        Goods targetGoods;
        // Picks a random enabled action that is not filtered out, on goods with a free place.
        ActionOption actOpt = _findRandomEnabledActOfClass(am, out targetGoods);

        Action act = actOpt == null ? null : actOpt.createAction(targetGoods);

        if (act == null)
        {
            Debug.LogWarning("Not found random enabled Action./ NPC_ID:" + cId);
            return false;
        }
        // The random action's duration is set before any switching, so every found action gets a
        // timer.
        _buildRandomActTimer(act);

        if (m_actController.currentAct != null)
        {
            // Same goods as the running action: the action is switched in place and push data
            // pushed at once.
            if (m_actController.currentAct.managerPart == act.managerPart)
            {
                m_actController.stopAction(ActionController.ActionEndType.ActEnd, false);
                actController.doAction(act, true);
                if (am.AddAction != string.Empty)
                {
                    _clearPushActData();
                    m_currentPushActData = new PushActionData(this, am);
                    m_currentPushActData.push();
                }
                return true;
            }
            else
            {
                m_actController.stopAction(ActionController.ActionEndType.ActEnd, true);
            }
        }

        // For a walk to new goods, push data waits for onEnterGoods.
        if (am.AddAction != string.Empty)
        {
            _clearPushActData();
            m_currentPushActData = new PushActionData(this, am);
        }

        m_targetAction = act;

        if (act.managerPart is Goods)
        {
            moveTo((act.managerPart as Goods).bookPlace(this, act.data.ActionId == (int)ActionId.Sleep ? true : false));
        }

        return true;
    }

    private void _clearPushActData()
    {
        // Stops the users of the old push actions first, then stops the push on its goods, then
        // drops it.
        if (m_currentPushActData == null) return;
        _onPushActionEnded();
        if (m_currentPushActData.onPush)
        {
            m_currentPushActData.stopPush();
        }

        m_currentPushActData = null;
    }

    private ActionOption _createActOptByMotion(TBL_AutoMotion am, out Goods targetGoods)
    {
        ActionOption actOpt = null;
        targetGoods = null;

        // A HardAction entry builds the option directly on goods found by class and index, without
        // the enabled-action search.
        if (Func.IsSomeValueInMask(am.Flag, (int)MotionFlag.HardAction))
        {
            int actId = am.DoActionClassId;
            // Class ids from 1000 up are turned into an action id by multiplying by 10 and adding
            // 1, for example 1002 becomes 10021.
            if (actId >= 1000) actId = actId * 10 + 1;
            List<Goods> gl = GameWorldManager.instance.sceneManager.currentScene.findGoodsList(am.DoActionGoodsClassId, am.DoActionGoodsIndex);
            if (gl.Count > 0)
            {
                // One of the matching goods is chosen at random; with none found targetGoods stays
                // null and null is returned.
                targetGoods = Func.Random<Goods>(gl);
                actOpt = new ActionOption(actId.ToString(), targetGoods, this, new Goods.ActPart(actId.ToString(), 0, false, string.Empty, string.Empty, string.Empty, 0d));
            }
            else
            {
                Debug.LogWarning("Npc Hard Act/Not found Goods! ClassID:" + am.DoActionGoodsClassId + " Index:" + am.DoActionGoodsIndex);
            }

        }
        else
        {
            // Otherwise the enabled-action search picks goods, preferring one with a free place.
            actOpt = _findEnabledActOfClass(am.DoActionClassId, am.DoActionGoodsClassId, am.DoActionGoodsIndex, out targetGoods);
        }

        return actOpt;
    }

    private bool _tryRestoreMotion(bool onGameStart)
    {
        // No schedule means nothing to restore, and the caller hides the NPC.
        if (m_motionList.Count == 0) return false;

        TBL_AutoMotion am = m_motionList[m_currentMotionIdx];
        GameWorldManager gw = GameWorldManager.instance;
        GameScene currentScene = gw.sceneManager.currentScene;
        // Restores only when the current entry is in the current scene and has an action; a
        // DoActionClassId of -1 means the NPC is absent.
        if (am.SceneId == currentScene.sceneID && am.DoActionClassId != -1)
        {
            gameObject.SetActive(true);

            Action targetAction = null;
            // A class id of 0 means any random action.
            if (am.DoActionClassId == 0)
            {
                m_motionState = MotionState.RandomAction;
                Goods targetGoods;
                ActionOption actOpt = _findRandomEnabledActOfClass(am, out targetGoods);

                targetAction = actOpt == null ? null : actOpt.createAction(targetGoods);

                if (targetAction != null)
                {
                    _buildRandomActTimer(targetAction);
                }
            }
            else
            {
                m_motionState = MotionState.CertainAction;
                // A fixed action has no random timer.
                m_randomActTimer = 0;

                Goods targetGoods;
                ActionOption actOpt = _createActOptByMotion(am, out targetGoods);

                targetAction = actOpt == null ? null : actOpt.createAction(targetGoods);

                if (targetAction == null)
                {
                    //処理が非常に特殊なので…
                    if (onGameStart)
                    {
                        // During onGameStart the fixed action is retried on the first frame
                        // through m_onGameStartReloadMotion; returning true keeps the NPC visible.
                        m_onGameStartReloadMotion = true;
                        return true;
                    }

                    // Otherwise a random action stands in for the missing fixed one.
                    actOpt = _findRandomEnabledActOfClass(am, out targetGoods);
                    targetAction = actOpt == null ? null : actOpt.createAction(targetGoods);

                    if (targetAction != null)
                    {
                        _buildRandomActTimer(targetAction);
                    }
                }
            }
            if (targetAction != null)
            {
                m_targetAction = targetAction;
                if (targetAction.managerPart is Goods)
                {
                    // Teleports straight to the booked place and enters the goods, instead of
                    // walking as the normal action path does.
                    immediatelyMoveTo((targetAction.managerPart as Goods).bookPlace(this, targetAction.data.ActionId == (int)ActionId.Sleep ? true : false), true, false);
                    targetPlace.goods.enter(this, true);
                }
                else
                {
                    Debug.LogError("不明错误,遇到请务必反馈!");
                }
            }
            else
            {
                // No usable action: the NPC is only placed in the scene.
                immediatelyMoveTo(currentScene);
            }

            // Push data is pushed at once here, because no walk to the goods follows.
            if (am.AddAction != string.Empty)
            {
                _clearPushActData();
                m_currentPushActData = new PushActionData(this, am);
                m_currentPushActData.push();
            }

            return true;
        }
        return false;
    }

    private void _doAction(TBL_AutoMotion am)
    {
        // Sets the state before starting, since stop callbacks during the switch read
        // m_motionState.
        if (am.DoActionClassId == 0)
        {
            m_motionState = MotionState.RandomAction;
            _tryToDoRandomAction(am);
        }
        else
        {
            m_motionState = MotionState.CertainAction;
            // If the fixed action cannot be built, a random action is tried instead.
            if (!_tryToDoAction(am))
            {
                _tryToDoRandomAction(am);
            }
        }
    }

    protected override void _onStopActEx(Action act, ActionController.ActionEndType type)
    {
        // While acting, only forced endings and used-up goods ask for the current entry to be
        // re-applied; normal endings do not.
        switch (m_motionState)
        {
            case MotionState.Idle:
            case MotionState.LeaveScene:
                break;
            case MotionState.CertainAction:
            case MotionState.RandomAction:
                if (type == ActionController.ActionEndType.Compel || type == ActionController.ActionEndType.GoodsUseUp)
                {
                    m_needUpdateMotion = true;
                }
                break;
        }

        // Push data always ends with the action.
        _clearPushActData();
    }

    public override void onEnterGoods(Goods goods)
    {
        // On arrival, the entry's SayWord is spoken once when the target action's class matches
        // the entry's class.
        TBL_AutoMotion motion = m_motionList[m_currentMotionIdx];
        if (!m_currentMotionTalkFlag)
        {
            if (m_targetAction.data.ClassId == motion.DoActionClassId && motion.SayWord != string.Empty)
            {
                m_currentMotionTalkFlag = true;
                // Words are ';'-separated and one is chosen through Func.RandomNumberRange(0,
                // length - 1).
                string[] wordArr = motion.SayWord.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                say(wordArr[Func.RandomNumberRange(0, wordArr.Length - 1)], 0);
            }
        }


        // Starts the action stored when the place was booked.
        actController.doAction(m_targetAction, true);
        // Pushes the stored push data now that the NPC is at the goods.
        if (m_currentPushActData != null)
        {
            m_currentPushActData.push();
        }

    }
    public override void onLeaveGoods(Goods goods) { }
    /// <summary>
    /// A change to the booked place while acting makes the NPC re-apply its current entry and
    /// choose again.
    /// </summary>
    public override void onBookPlaceEmpty(Goods g)
    {
        switch (m_motionState)
        {
            case MotionState.Idle:
            case MotionState.LeaveScene:
                break;
            case MotionState.CertainAction:
            case MotionState.RandomAction:
                _onMotionChanged(m_currentMotionIdx);
                break;
        }
    }

    public override void onBookPlaceEngaged(Goods g)
    {
        switch (m_motionState)
        {
            case MotionState.Idle:
            case MotionState.LeaveScene:
                break;
            case MotionState.CertainAction:
            case MotionState.RandomAction:
                _onMotionChanged(m_currentMotionIdx);
                break;
        }
    }

    public override void onGoodsEngaged(Goods goods) { }
    public override void onUsedGoodsActUpdate(Goods goods) { }



    private void _onMotionChanged(int newMotionIndex)
    {
        // Clears the pending request and any random timer before deciding.
        m_needUpdateMotion = false;

        m_randomActTimer = 0;
        TBL_AutoMotion motion = m_motionList[newMotionIndex];

        GameWorldManager gw = GameWorldManager.instance;
        GameScene currentScene = gw.sceneManager.currentScene;

        switch (m_motionState)
        {
            // A hidden NPC appears only when the entry is for this scene and has an action.
            case MotionState.Idle:
                if (motion.SceneId == currentScene.sceneID && motion.DoActionClassId != -1)
                {
                    gameObject.SetActive(true);
                    immediatelyMoveTo(currentScene);
                    _doAction(motion);
                }
                break;
            case MotionState.CertainAction:
            case MotionState.RandomAction:
                // An entry in another scene, or one with class -1, sends the NPC to the gateway;
                // otherwise it takes the new action.
                if (motion.SceneId != currentScene.sceneID || motion.DoActionClassId == -1)
                {
                    _leaveCurrentScene();
                }
                else
                {
                    _doAction(motion);
                }

                break;
            case MotionState.LeaveScene:
                // A leaving NPC turns back when the entry is again for this scene and has an
                // action.
                if (motion.SceneId == currentScene.sceneID && motion.DoActionClassId != -1)
                {
                    _doAction(motion);
                }
                break;
        }

    }

    //シーン変わる
    protected override void _onSceneChanged(GameScene gs)
    {
        // Ignored until onGameStart has run.
        if (!m_initialized) return;
        m_randomActTimer = 0;

        //シナリオによるシーン変化
        switch (m_motionState)
        {
            // A hidden NPC may belong to the new scene, so its entry is restored there directly.
            case MotionState.Idle:
                _tryRestoreMotion(false);
                break;
            case MotionState.CertainAction:
            case MotionState.RandomAction:
            case MotionState.LeaveScene:
                // An NPC that was active in the old scene is hidden in the new one.
                m_motionState = MotionState.Idle;
                gameObject.SetActive(false);
                break;
        }

    }

    //ランダム動作の時間終了との通知
    private void _onRandomActionTimeOver()
    {
        TBL_AutoMotion am = m_motionList[m_currentMotionIdx];

        switch (m_motionState)
        {
            case MotionState.Idle:
                break;
            case MotionState.CertainAction:
                if (!_tryToDoAction(am))
                {
                    _tryToDoRandomAction(am);
                }
                break;
            case MotionState.RandomAction:
                _tryToDoRandomAction(am);
                break;
            case MotionState.LeaveScene:
                break;

        }

    }

    //Char_Baseクラスからの継承用関数

    //他シーンからやって来る
    protected override void _onEnterScene(GameScene currentScene)
    {
        // Any action from the previous scene is stopped before the NPC is placed in the new one.
        m_actController.stopAction(ActionController.ActionEndType.System, true);
        immediatelyMoveTo(currentScene);
    }

    //このシーンから退場する
    protected override void _onLeaveScene(GameScene targetScene)
    {
        // Leaving hides the NPC and returns it to Idle.
        m_motionState = MotionState.Idle;
        gameObject.SetActive(false);
    }

    //年齢を増える
    protected override void _onYearChanged(int addYear)
    {
        // Age grows by the number of game years passed.
        info.Age += addYear;
    }

    //季変化する
    protected override void _onSeasonChanged(int addSeason)
    { }

    //日変化する
    protected override void _onDayChanged(int addDay)
    { }

    //時刻変化する
    protected override void _onHourChanged(int addHour)
    { }

    //時刻変化する
    protected override void _onMinuteChanged(int addMinute)
    { }

    //反応する,発言しましたら【true】 しませんでしたら【false】
    public override bool reaction(int id, float SayChance = 100)
    {
        return true;
    }

    //Utilities
    //判定できる動作を取り出す
    private ActionOption _findEnabledActOfClass(int classId, int goodsClass, int goodsIndex, out Goods targetGoods)
    {
        // Returns null when nothing matches; goods with a manager or without permission for this
        // NPC are skipped.
        targetGoods = null;
        ActionOption findAO = null;

        GameScene cs = GameWorldManager.instance.sceneManager.currentScene;

        // A positive goods class restricts the search to goods of that class and index; otherwise
        // every goods in the scene is searched.
        if (goodsClass > 0)
        {
            List<Goods> gl = cs.findGoodsList(goodsClass, goodsIndex);
            if (gl == null || gl.Count == 0)
            {
                Debug.LogWarning("Not found goods: classID:" + goodsClass + ",index:" + goodsIndex + ",sceneID:" + cs.sceneID);
                return null;
            }

            foreach (Goods g in gl)
            {
                if (g.manager != null)
                {
                    continue;
                }


                if (!g.permission(this))
                {
                    continue;
                }
                Dictionary<int, ActionOption> actDict = g.getEnabledActDictWithClass(this);

                // A match is kept, but the search goes on unless the goods has a free place, so
                // the result is the first match with a free place or else the last match.
                if (actDict.ContainsKey(classId))
                {
                    findAO = actDict[classId];

                    targetGoods = g;
                    if (g.haveEmptyPlace)
                    {
                        break;
                    }

                }
            }
        }
        else
        {
            foreach (Goods g in cs.goods)
            {
                if (g.manager != null)
                {
                    continue;
                }
                if (!g.permission(this))
                {
                    continue;
                }

                Dictionary<int, ActionOption> actDict = g.getEnabledActDictWithClass(this);
                if (actDict.ContainsKey(classId))
                {
                    findAO = actDict[classId];
                    targetGoods = g;
                    if (g.haveEmptyPlace)
                    {
                        break;
                    }
                }
            }
        }

        if (findAO == null)
        {
            Debug.LogWarning("Not found Action: classID:" + classId + ",sceneID:" + cs.sceneID);
        }


        return findAO;
    }

    private ActionOption _findRandomEnabledActOfClass(TBL_AutoMotion am, out Goods targetGoods)
    {
        ActionOption findAO = null;
        targetGoods = null;

        // Goods are searched in shuffled order so the choice differs between calls.
        List<Goods> gl = Func.RandomList<Goods>(GameWorldManager.instance.sceneManager.currentScene.goods);

        // FilterActionClass lists ';'-separated action classes to exclude; Convert.ToInt32 throws
        // on a non-number.
        string[] actionClassStr = am.FilterActionClass.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
        List<int> exceptCl = new List<int>();
        if (actionClassStr != null)
        {
            foreach (string s in actionClassStr)
            {
                exceptCl.Add(System.Convert.ToInt32(s));
            }
        }
        Dictionary<int, TBL_Action> actTbl = TableDataManager<TBL_Action>.instance.getTbls();
        foreach (Goods g in gl)
        {
            if (g.manager != null)
            {
                continue;
            }
            if (!g.permission(this))
            {
                continue;
            }

            Dictionary<int, ActionOption> actDict = g.getEnabledActDictWithClass(this, false);
            foreach (ActionOption a in actDict.Values)
            {
                int actionClassId = a.classId;
                // Class 0 and excluded classes are never picked.
                if (actionClassId == 0
                    || exceptCl.Contains(actionClassId))
                {
                    continue;
                }

                findAO = a;

                // Only goods with a free place can produce a result; a match without one is passed
                // over and, if none is found, null is returned.
                if (g.haveEmptyPlace)
                {
                    targetGoods = g;
                    return findAO;
                }
            }
        }

        return null;
    }

    //ランダム行為のタイマーを計算する
    private void _buildRandomActTimer(Action act)
    {
        //何故長くするのか
        //会話所とスポーツジムだけは滞在おかしくなるから。
        if (act.data.ActionId == (int)ActionId.TalkWithNpc || act.data.ActionId == (int)ActionId.Sport)
        {
            // Talk and sport actions get a fixed range from 360 to 1200 game seconds.
            m_randomActTimer = Func.RandomNumberRange(360, 1200);
        }
        else
        {
            // Other actions last from 800 seconds up to the time left before the next entry,
            // capped at 7200.
            float timeLimit = m_nextMotionTimer > 7200 ? 7200 : m_nextMotionTimer;
            m_randomActTimer = Func.RandomNumberRange(minRandomActTime, timeLimit);
        }
    }
    private float _getMotionTime( int nextMotionIdx, float deltaTime = 0 )
    {

        GameWorldManager gw = GameWorldManager.instance;
        // Both times are seconds into the day; the current time is moved back by the overshoot.
        float currentTime = gw.gameTime.hour  * 3600 + gw.gameTime.minute * 60 - deltaTime;
        float gameTimeLeft = m_motionList[nextMotionIdx].StartHour * 3600 + m_motionList[nextMotionIdx].StartMinute * 60 - currentTime;

        //idxで計算したので、False判定をなくして
        if (gameTimeLeft <= -120)
        {
            gameTimeLeft += 86400;
        }

        return gameTimeLeft;

    }

    // bs_NPC挨拶表情型7 紐付け
    private void _updateReaction(TBL_AutoMotion motion)
    {
        GameWorldManager gw = GameWorldManager.instance;
        // Reactions are only checked while the player is within talking distance.
        if (gw.player.getDistance(this) > gw.system.characterTalkDist)
        {
            return;
        }

        bool isReacted = false;
        // Slots are tried in order and at most one reacts per call.
        _tryRection(0, ref isReacted, motion.ConId1, motion.ReAction1);
        _tryRection(1, ref isReacted, motion.ConId2, motion.ReAction2);
        _tryRection(2, ref isReacted, motion.ConId3, motion.ReAction3);
        _tryRection(3, ref isReacted, motion.ConId4, motion.ReAction4);
    }

    private void _tryRection( int num, ref bool isReacted, int conId, int rectionId )
    {
        // A slot that has reacted stays silent until _onResetInfo clears its flag.
        if( isReacted || m_reactFlag[num] )
        {
            return;
        }
        // A slot with no reaction id does nothing; a condition id of 0 or below means no player
        // condition.
        if (rectionId > 0)
        {
            if (conId > 0)
            {
                if (GameWorld.Player.CheckCondition(conId) && ReactionSay(rectionId))
                {
                    m_reactFlag[num] = true;
                    isReacted = true;
                }
            }
            else
            {
                if (ReactionSay(rectionId))
                {
                    m_reactFlag[num] = true;
                    isReacted = true;
                }
            }
        }
    }

    public bool ReactionSay( int id )
    {
        // An unknown id returns false and marks nothing.
        Dictionary<int, TBL_Reaction> actTbls = TableDataManager<TBL_Reaction>.instance.getTbls();
        if (!actTbls.ContainsKey(id)) return false;

        TBL_Reaction act = actTbls[id];
        // Says the first text whose MBTI mask matches this NPC and which is not empty; it returns
        // true even when no text is said, so the slot is still marked done.
        if (_checkMBTI(act.MBTI1) && act.PlayerText1 != string.Empty)
        {
            this.say(act.PlayerText1, 5);
        }
        else if (_checkMBTI(act.MBTI2) && act.PlayerText2 != string.Empty)
        {
            this.say(act.PlayerText2, 5);
        }
        else if (_checkMBTI(act.MBTI3) && act.PlayerText3 != string.Empty)
        {
            this.say(act.PlayerText3, 5);
        }
        else if (_checkMBTI(act.MBTI4) && act.PlayerText4 != string.Empty)
        {
            this.say(act.PlayerText4, 5);
        }
        return true;
    }

    private bool _checkMBTI(int MBTIMask)
    {
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.I) && info.IE > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.E) && info.IE < 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.N) && info.SN > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.S) && info.SN < 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.F) && info.FT > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.T) && info.FT < 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.P) && info.PJ > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(MBTIMask, (int)Character.type.J) && info.PJ < 0)
        {
            return false;
        }
        return true;
    }

    //データの読み書き

    protected override void xml_onSave(XmlTextWriter xWriter)
    {
        // Three elements are written in a fixed order that xml_onLoad reads back in the same
        // order.
        xWriter.WriteStartElement("info");
        xWriter.WriteAttributeString("name", info.Name);
        xWriter.WriteAttributeString("gender", info.Gender.ToString());
        xWriter.WriteAttributeString("age", info.Age.ToString());
        xWriter.WriteAttributeString("IE", info.IE.ToString());
        xWriter.WriteAttributeString("SN", info.SN.ToString());
        xWriter.WriteAttributeString("FT", info.FT.ToString());
        xWriter.WriteAttributeString("PJ", info.PJ.ToString());
        xWriter.WriteAttributeString("homeId", info.homeId.ToString());
        xWriter.WriteAttributeString("schoolId", info.schoolId.ToString());
        xWriter.WriteAttributeString("companyId", info.companyId.ToString());
        xWriter.WriteEndElement();

        xWriter.WriteStartElement("flag");
        // Saves whether the current entry's line was already spoken.
        xWriter.WriteAttributeString("motionTalk", m_currentMotionTalkFlag.ToString());
        xWriter.WriteEndElement();

        xWriter.WriteStartElement("featureList");
        // The count lets xml_onLoad know how many feature elements follow.
        xWriter.WriteAttributeString("num", m_featureList.Count.ToString());
        foreach (Feature f in m_featureList)
        {
            xWriter.WriteStartElement("feature");
            xWriter.WriteAttributeString("id", f.id);
            xWriter.WriteAttributeString("lv", f.level.ToString());
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();
    }

    protected override void xml_onLoad(XmlReader xReader)
    {
        // Skips to the next element, which must be "info".
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);

        // A new NpcData is filled only with the saved attributes; other fields keep their
        // defaults.
        info = new NpcData();

        info.Name = xReader.GetAttribute("name");
        info.Gender = float.Parse(xReader.GetAttribute("gender"));
        info.Age = float.Parse(xReader.GetAttribute("age"));
        info.IE = float.Parse(xReader.GetAttribute("IE"));
        info.SN = float.Parse(xReader.GetAttribute("SN"));
        info.FT = float.Parse(xReader.GetAttribute("FT"));
        info.PJ = float.Parse(xReader.GetAttribute("PJ"));
        info.homeId = int.Parse(xReader.GetAttribute("homeId"));
        info.schoolId = int.Parse(xReader.GetAttribute("schoolId"));
        info.companyId = int.Parse(xReader.GetAttribute("companyId"));

        //===================================
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);

        // The second element must be "flag".
        m_currentMotionTalkFlag = Convert.ToBoolean(xReader.GetAttribute("motionTalk"));

        //===================================
        m_featureList.Clear();
        do
        {
            xReader.Read();
        }
        while (xReader.NodeType != XmlNodeType.Element);

        // The third element holds the count, followed by that many feature elements.
        int num = int.Parse(xReader.GetAttribute("num"));
        for (int i = 0; i < num; i++)
        {
            do
            {
                xReader.Read();
            }
            while (xReader.NodeType != XmlNodeType.Element);
            // Features are added through addFeature, which refuses duplicate ids and adjusts
            // m_level.
            addFeature(xReader.GetAttribute("id"), int.Parse(xReader.GetAttribute("lv")));
        }
    }

    //使う,データ構志
    //推送行為データ
    public class PushActionData
    {
        /// <summary>
        /// Holds the extra action options that one schedule entry adds, and the goods they are
        /// pushed to.
        /// </summary>
        private TBL_AutoMotion _motion;
        private Npc _owner;
        private bool _onPush;
        private List<ActionOption> _actOptList = new List<ActionOption>();
        private List<Goods> _targetGoodsList = new List<Goods>();

        /// <summary>
        /// Parses the entry's AddAction string in the current scene; when the string is empty, both
        /// lists stay empty.
        /// </summary>
        public PushActionData(Npc owner, TBL_AutoMotion am)
        {
            _owner = owner;
            _motion = am;
            if (am.AddAction != null && am.AddAction != string.Empty)
            {
                //AddAction範囲:
                //正の整数（カンマ:,）正の整数（カンマ:,）（行動用のstring）（カンマ:,）（オプション:優先値int）（カンマ:,）（オプション:doLong bool）（カンマ:,）（オプション:Start NPC Talk）（カンマ:,）（オプション:NPC Talking）（カンマ:,）（オプション:End NPC Talk）（カンマ:,）（オプション:パラメータの増加率）
                foreach (string addActionStr in am.AddAction.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Fields are positional, so a field cannot be skipped; a literal "null" is
                    // used to leave a say field empty.
                    string[] options = addActionStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    int tarClassId = 0;
                    int tarIndex = 0;
                    string actionString = string.Empty;
                    int prefer = 0;
                    bool doLong = false;
                    string npcStartSay = string.Empty;
                    string npcSaying = string.Empty;
                    string npcEndSay = string.Empty; 
                    double multiple = 0;
                    bool argFormatWrong = false;
                    // AddAction entries are separated by ';', and each has fields separated by
                    // ','. classId and index are required integers, and the action string must not
                    // be empty. Optional fields that fail to parse fall back to their defaults,
                    // and "null" empties a say field.
                    if (options.Length > 0 && int.TryParse(options[0], out tarClassId))
                    {
                        if (options.Length > 1 && int.TryParse(options[1], out tarIndex))
                        {
                            if (options.Length > 2)
                            {
                                actionString = options[2];
                                if (actionString != string.Empty)
                                {
                                    // Optional fields that fail to parse keep their defaults and
                                    // log a warning, but the entry is still added.
                                    if (options.Length > 3 && !int.TryParse(options[3], out prefer))
                                    {
                                        prefer = 0;
                                        argFormatWrong = true;
                                    }
                                    if (options.Length > 4 && !bool.TryParse(options[4], out doLong))
                                    {
                                        doLong = false;
                                        argFormatWrong = true;
                                    }
                                    if (options.Length > 5)
                                    {
                                        npcStartSay = options[5];
                                        if (npcStartSay == "null") npcStartSay = string.Empty;
                                    }
                                    if (options.Length > 6)
                                    {
                                        npcSaying = options[6];
                                        if (npcSaying == "null") npcSaying = string.Empty;
                                    }
                                    if (options.Length > 7)
                                    {
                                        npcEndSay = options[7];
                                        if (npcEndSay == "null") npcEndSay = string.Empty;
                                    }
                                    if (options.Length > 8 && !double.TryParse(options[8], out multiple))
                                    {
                                        multiple = 0;
                                        argFormatWrong = true;
                                    }

                                    // Each entry adds its goods to the list, so push and stopPush
                                    // reach the goods of every entry whose goods exist.
                                    List<Goods> foundGoods = GameWorldManager.instance.sceneManager.currentScene.findGoodsList(tarClassId, tarIndex);
                                    if (foundGoods.Count > 0)
                                    {
                                        foreach (Goods fg in foundGoods)
                                        {
                                            if (!_targetGoodsList.Contains(fg)) _targetGoodsList.Add(fg);
                                        }
                                        // The option is owned and managed by the NPC itself, with
                                        // its ActPart built from the parsed fields.
                                        _actOptList.Add(new ActionOption(actionString, owner, owner, new Goods.ActPart(actionString, prefer, doLong, npcStartSay, npcSaying, npcEndSay, multiple)));
                                    }
                                    else
                                    {
                                        // An entry whose goods are not in the current scene adds
                                        // no option.
                                        Debug.LogWarning("Build_Push_Act/Not found Goods! ClassID:" + tarClassId + " Index:" + tarIndex);
                                    }
                                }
                                else
                                {
                                    argFormatWrong = true;
                                }
                            }
                            else
                            {
                                argFormatWrong = true;
                            }
                        }
                        else
                        {
                            argFormatWrong = true;
                        }
                    }
                    else
                    {
                        argFormatWrong = true;
                    }

                    if (argFormatWrong)
                    {
                        Debug.LogWarning("AI添加行为语句错误!:" + am.Id + am.AddAction);
                    }
                }
            }
        }

        //このPushActionで生成されたActionOption
        public List<ActionOption> actOptList
        {
            // Read by Npc.actOptions only while the data is pushing.
            get { return _actOptList; }
        }

        //このPushActionのトリガー条件
        public TBL_AutoMotion motion
        {
            get { return _motion; }
        }

        //このPushActionはプッシュしているかどうか
        public bool onPush
        {
            get { return _onPush; }
        }

        //プッシュする
        public void push()
        {
            // Marks the data as pushing and asks each target goods to push actions for the owner.
            _onPush = true;

            foreach (Goods g in _targetGoodsList)
            {
                g.pushActByNpc(_owner);
            }
        }
        //止める
        public void stopPush()
        {
            // Clears the flag and withdraws the push from the same goods.
            _onPush = false;

            foreach (Goods g in _targetGoodsList)
            {
                g.stopPushActByNpc(_owner);
            }
        }
    }

    public class MotionSortComparer : IComparer<TBL_AutoMotion>
    {
        /// <summary>
        /// Orders entries by minutes into the day; for example 8:30 gives 510 and sorts before 9:00
        /// at 540.
        /// </summary>
        public int Compare(TBL_AutoMotion x, TBL_AutoMotion y)
        {
            int xValue = x.StartHour * 60 + x.StartMinute;
            int yValue = y.StartHour * 60 + y.StartMinute;
            if (xValue > yValue)
            {
                return 1;
            }
            else if (xValue == yValue)
            {
                return 0;
            }
            return -1;
        }
    }

}
