/*
 * Runs the main in-game stage. On init it binds the HUD buttons of a GameSceneUI2 child. On enter
 * it subscribes to player, scene, objective, crafting and event notifications, and on leave it
 * releases those same handlers and tears the world down. Each frame _onUpdate advances the world,
 * handles hotkeys and touch movement, follows the player with the camera, refreshes the attribute,
 * need, buff and objective widgets, and reveals queued pop-up tips one at a time. Scene changes
 * run through a curtain state machine that fades in, waits, swaps the scene and saves, then fades
 * out, with player actions locked meanwhile. A text command field dispatches console commands that
 * edit buffs, time, items, money and named logic attributes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;

using GAF.Extensions;
using GameLogic;

/// <summary>
/// Overrides the StageManager.Stage hooks. _onInit runs once, _onEnter and _onLeave run on each
/// visit, and _onUpdate runs every frame. Handlers mostly raise dirty flags or queue hidden tip
/// objects, which the next update then consumes.
/// </summary>
public class GameSceneStage : StageManager.Stage
{
    /// <summary>
    /// Phases of the scene-change transition advanced by _updateChangeSceneEvent. Null is idle,
    /// OpenCurtain fades the curtain to opaque, OnChanging waits while covered and then swaps the
    /// scene, and CloseCurtain fades the curtain back to transparent.
    /// </summary>
    public enum ChangeSceneState
    {
        Null,
        OpenCurtain,
        OnChanging,
        CloseCurtain
    }

    public GameSceneUI2 gameUI;
    public Button uiObjBuffBtn;
    public Slider uiObjTaskBuffSlider;

    #region 体质智力魅力提升效果及参数定义
    /// <summary>
    /// Duration in seconds of each curtain fade. It is also the divisor that turns the remaining
    /// timer into fade progress, so it has to stay above zero.
    /// </summary>
    public float curtainTime = 0.3f;
    /// <summary>
    /// Seconds the screen stays fully covered in OnChanging before _onPlayerChangeSceneEnd swaps to
    /// the stored destination scene.
    /// </summary>
    public float changeSceneTime = 0.5f;
    public int fontSize_act = 24;
    public int fontSize_actClass = 28;
    /// <summary>
    /// Font size applied to the label of every buff button that _resetBuffUI creates.
    /// </summary>
    public int fontSize_buff = 24;
    /// <summary>
    /// The title size and colour apply only to the first line of a tip with two or more lines.
    /// Single-line tips use tips_fontSize and tips_descColor throughout.
    /// </summary>
    public int tips_titleFontSize = 28;
    public int tips_fontSize = 26;
    /// <summary>
    /// Width passed to the adaptive text box each time _showTips runs. tips_minHeight on the next
    /// line is passed as its minimum height.
    /// </summary>
    public int tips_width = 380;
    public int tips_minHeight = 200;
    public int tips_marginSpacing = 10;
    public int tips_textSpacing = 10;
    public Color tips_bkgColor = Color.white;
    public Color tips_titleColor = Color.yellow;
    public Color tips_descColor = Color.black;

    private Color hp_color = Color.green;
    private Color sp_color = Color.cyan;

    /// <summary>
    /// Last applied UI zoom, starting at 1. _onUpdate compares it with the system setting, so the
    /// canvas reference resolution is recomputed only when that setting changes.
    /// </summary>
    private float m_uiZoomRate = 1f;
    private List<string> m_startupTextList = new List<string>();
    /// <summary>
    /// Prefab cloned once per skill name in HandSkillObj. Later experience gains for the same skill
    /// accumulate on that one instance.
    /// </summary>
    public GameObject SkillExpUpObj;
    /// <summary>
    /// Prefab for constitution, wisdom and charisma gain pop-ups. _CreatePlayerStatUpObj tints each
    /// instance according to its stat.
    /// </summary>
    public GameObject StatUpObj;
    /// <summary>
    /// Lifetime, in seconds from creation, during which a stat pop-up keeps absorbing gains. After
    /// that the next gain of the same stat spawns a fresh pop-up.
    /// </summary>
    public float MaxHandleStatObjTime;
    /// <summary>
    /// Prefab cloned for every queued tip: items, money, buffs, formulas, crafting results,
    /// objectives and event results.
    /// </summary>
    public GameObject PlayerGetSomeTips;
    /// <summary>
    /// Minimum delay between revealing two queued tips in the update loop.
    /// </summary>
    public float GetSomeTipsSpaceTime;
    /// <summary>
    /// Vertical distance that places each newly revealed tip below the one revealed just before it.
    /// </summary>
    public float GetSomeTipsSpaceHeight;
    /// <summary>
    /// Palette used by event and objective tips. Its length fixes the keys 0..Length-1 of
    /// TipsColorCount at init.
    /// </summary>
    public Color[] GetSomeTipsColor;

    /// <summary>
    /// Prefab shown on a skill level-up. Its instance is kept in SkillLvUpRecord, and while that
    /// instance exists the per-skill experience pop-ups are suppressed.
    /// </summary>
    public GameObject SkillLvUpObj;
    /// <summary>
    /// 技能升级记录
    /// </summary>
    private GameObject SkillLvUpRecord;

    /// <summary>
    /// 技能Item按键判定
    /// </summary>
    private Dictionary<string, GameObject> HandSkillObj = new Dictionary<string, GameObject>();

    /// <summary>
    /// 体质成长记录
    /// </summary>
    private GameObject ConstitutionUpObj;

    /// <summary>
    /// 体质成长计时器
    /// </summary>
    private float HandleConstitutionObjTime;

    /// <summary>
    /// 智力成长记录
    /// </summary>
    private GameObject WisdomUpObj;

    /// <summary>
    /// 智力成长计时器
    /// </summary>
    private float HandleWisdomObjTime;

    /// <summary>
    /// 魅力成长记录
    /// </summary>
    private GameObject CharismaUpObj;

    /// <summary>
    /// 魅力成长计时器
    /// </summary>
    private float HandleCharismaObjTime;

    /// <summary>
    /// 提示物体Group
    /// </summary>
    private Transform PlayerGetSomeTipsGroup;

    /// <summary>
    /// 提示信息列表
    /// </summary>
    private List<GameObject> PlayerGetSomeTipsList = new List<GameObject>();

    /// <summary>
    /// 使用颜色
    /// </summary>
    private bool UseColor;

    /// <summary>
    /// 颜色计数器
    /// </summary>
    Dictionary<int, bool> TipsColorCount = new Dictionary<int, bool>();

    /// <summary>
    /// Time since the last tip was revealed. While the queue is empty it is held at
    /// GetSomeTipsSpaceTime, so the next queued tip appears on the very next frame.
    /// </summary>
    private float PlayerGetSomeTipsCountTime;
    #endregion

    private MainGame m_mainGame;
    private GameWorldManager m_world;
    private Player m_player;
    private GameSceneManager m_sceneManager;
    private GameCharacterManager m_characterManager;
    private Camera m_mainCamera;
    private CanvasScaler m_canvasScaler;

    /// <summary>
    /// True while the hour or minute speed-up is held down. It is cleared on release and when the
    /// stage is left.
    /// </summary>
    private bool m_onSpeedUpHourDown;
    private bool m_onSpeedUpMinuteDown;

    /// <summary>
    /// Current phase of the curtain transition, reset to Null in _onLeave.
    /// </summary>
    private ChangeSceneState m_changeSceneState;
    /// <summary>
    /// Countdown timers for the two fades and the covered wait. The speed-up handlers read a
    /// non-zero fade timer as a transition in progress. This works because each timer is set back
    /// to exactly 0 when its phase ends.
    /// </summary>
    private float m_closeCurtainTimer;
    private float m_openCurtainTimer;
    private float m_changeSceneTimer;
    /// <summary>
    /// Seconds left before an open tip closes on its own. A value of 0 means the tip stays open
    /// until something closes it.
    /// </summary>
    private float m_tipsTimer;
    /// <summary>
    /// Destination scene, stored when a transition starts and cleared right after the swap.
    /// </summary>
    private GameScene m_nextGameScene;
    /// <summary>
    /// Set for new games in _onEnter. _onUpdate opens the guide prefab once and then clears it.
    /// </summary>
    private bool m_newGameGuide;

    /// <summary>
    /// Set for the duration of a scene transition, together with the action controller lock and the
    /// system scene-change lock.
    /// </summary>
    private bool m_actUIlocked;
    /// <summary>
    /// Lets the first scene change after a save load keep the player's loaded position. It is reset
    /// in _onLeave so the next load behaves the same way.
    /// </summary>
    private bool m_isLoadPlayerData;
    /// <summary>
    /// Dirty flags raised by event handlers and consumed in _onUpdate. Several notifications within
    /// one frame therefore cause a single rebuild.
    /// </summary>
    private bool m_needUpdateBuffUI;
    private bool m_needUpdateObjectiveUI;
    private bool m_needUpdateTipsUI;
    private UI_AdaptiveTextBox m_uiAdaptiveTextBox;
    /// <summary>
    /// Buff button whose tip is currently shown. While it is set, presses on other buff buttons are
    /// ignored until this one is released.
    /// </summary>
    private GameObject m_uiCurrentBuffBtn;
    private float m_defaultTipsHeight;
    private static Dictionary<string, int> my;
	/// <summary>
	/// One-time setup. Caches the world singletons, hooks the player's action start and end, and
	/// wires every HUD button to its handler. Returns false without wiring anything further if no
	/// GameSceneUI2 component exists among the children.
	/// </summary>
	override protected bool _onInit()
	{
        m_mainGame = MainGame.instance;
        m_world = GameWorldManager.instance;
        m_sceneManager = m_world.sceneManager;
        m_characterManager = m_world.characterManager;
        m_player = m_world.player;
        // These two are registered once here, separately from the per-visit subscriptions made in
        // _onEnter.
        m_player.actController.registerActionStartEvent(_onPlayerActionStart);
        m_player.actController.registerActionEndedEvent(_onPlayerActionEnded);
        // Queued tips and stat or skill pop-ups are parented under this group taken from the
        // player, except event and objective tips, which use the player's canvas.
        PlayerGetSomeTipsGroup = m_player.GetSomeTipsGroup;

        // init gameUI
        gameUI = GetComponentInChildren<GameSceneUI2>();
        if (gameUI == null)
        {
            Debug.LogError("Not found GameSceneUI!");
            return false;
        }

        m_mainCamera = Camera.main;
        m_canvasScaler = gameUI.GetComponent<CanvasScaler>();
        // Read before any tip has been shown, so it records the tip panel's height as authored.
        m_defaultTipsHeight = gameUI.uiTips.sizeDelta.y;

        // The same listener variable is reused for each button. onClick drives toggles, while
        // onDown and onUp drive press-and-hold tips and speed-up.
        EventTriggerListener etl;
        etl = EventTriggerListener.Get(gameUI.uiGoodsPackBtn.gameObject);
        etl.onClick += onGoodsPackBtnClicked;


        _setCurrentSpeedUpBtn(true);

        etl = EventTriggerListener.Get(gameUI.uiSpeedUpHourBtn.gameObject);
        etl.onDown += onSpeedUpHourBtnDown;
        etl.onUp += onSpeedUpHourBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiSpeedUpMinuteBtn.gameObject);
        etl.onDown += onSpeedUpMinuteBtnDown;
        etl.onUp += onSpeedUpMinuteBtnUp;

        _setCurrentSpeedUpBtn(false);

        // Each attribute and need widget opens its own tip on press. They all share
        // _onUITipsBtnUp, which closes whatever tip is open when released.
        etl = EventTriggerListener.Get(gameUI.uiConstitution.gameObject);
        etl.onDown += _onConstitutionBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiWisdom.gameObject);
        etl.onDown += _onWisdomBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiCharisma.gameObject);
        etl.onDown += _onCharismaBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiNeedHunger.gameObject);
        etl.onDown += _onHungerBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiNeedSleep.gameObject);
        etl.onDown += _onSleepBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiNeedClean.gameObject);
        etl.onDown += _onCleanBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiNeedAmusement.gameObject);
        etl.onDown += _onAmusementBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiNeedFeeling.gameObject);
        etl.onDown += _onFeelingBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiNeedSex.gameObject);
        etl.onDown += _onSexBtnDown;
        etl.onUp += _onUITipsBtnUp;

        etl = EventTriggerListener.Get(gameUI.uiGameSettingBtn.gameObject);
        etl.onClick += onGameSettingBtnClicked;

        etl = EventTriggerListener.Get(gameUI.uiSkillBtn.gameObject);
        etl.onClick += _onShowSkillUIBtnClicked;

        etl = EventTriggerListener.Get(gameUI.uiMapBtn.gameObject);
        etl.onClick += _onShowMapUIBtnClicked;

        etl = EventTriggerListener.Get(gameUI.uiMakeBtn.gameObject);
        etl.onClick += _onShowMakeUIBtnClicked;

        // Submitted command text goes to onCommand, which clears the field after dispatching.
        gameUI.uiCommand.onEndEdit.AddListener(onCommand);

        m_uiAdaptiveTextBox = gameUI.uiTips.GetComponent<UI_AdaptiveTextBox>();

        gameUI.uiMap.init();

        // Start the reveal timer full so the first tip ever queued is shown without delay.
        PlayerGetSomeTipsCountTime = GetSomeTipsSpaceTime;

        //添加全部Tips颜色
        for (var i = 0; i < GetSomeTipsColor.Length; i++)
        {
            // One flag per palette index, all starting as unused.
            TipsColorCount.Add(i, false);
        }

        // With the text list option on, the command input is hidden and its text colour made fully
        // transparent.
        if (MainGame.instance.OnOffTextList)
        {
            gameUI.uiCommand.gameObject.SetActive(false);
            gameUI.uiCommand.GetComponentInChildren<Text>().color = new Color(0f, 0f, 0f, 0f);
        }

        return true;
	}

    override protected void _onRelease()
    {
    }

    /// <summary>
    /// Play Enter.
    /// </summary>
    override protected void _onEnter()
    {
        // Runs each time the stage is entered. Every subscription made here is released in
        // _onLeave; a handler added here without its counterpart there would be called twice after
        // re-entry. The objective panel is flagged to rebuild on the first update.
        m_needUpdateObjectiveUI = true;

        // The skill panel is rebound to the player's skill manager on every entry.
        gameUI.uiSkill.init(m_player.skillManager);

        // Cancels any tip auto-close countdown left over from a previous visit.
        m_tipsTimer = 0;

        m_characterManager.setActive(true);
        m_sceneManager.registerSceneEvent(_beforeSceneChange, _onSceneChanged);
        // The scene manager receives true for a fresh game and false when a save is being loaded.
        m_sceneManager.init(!m_mainGame.isLoadSaveData);

        m_player.registerMoveEvent(_onPlayerMoveStart, _onPlayerMoveEnded);
        m_player.registerBuffEvent(_onPlayerBuffUpdate);

        m_player.registerPlayerInfoChangedEvent(_onPlayerConstitutionChanged,
                                                _onPlayerWisdomChanged,
                                                _onPlayerCharismaChanged,
                                                _onPlayerHungerChanged,
                                                _onPlayerSleepChanged,
                                                _onPlayerCleanChanged,
                                                _onPlayerAmusementChanged,
                                                _onPlayerFleeingChanged,
                                                _onPlayerSexChanged,
                                                _onPlayerSkillLvUp,
                                                _onPlayerSkillExpAdded,
                                                _onPlayerGetItemFormula,
                                                _onPlayerBuffVisible,
                                                _onPlayerNewYearInfoUpdate,
                                                _onPlayerEnterGoods,
                                                _onPlayerLeaveGoods);
        // Leaving a scene starts the curtain transition through _onPlayerChangeSceneStart.
        m_player.registerLeaveSceneEvent(_onPlayerChangeSceneStart);

        // The third slot is passed as null, so no handler is attached for it, and the matching
        // release in _onLeave passes null as well.
        m_player.goodsPack.registerEvent(_onPlayerPackAddItem, 
                                         _onPlayerPackRemoveItem,
                                         null);
        m_player.registerMoneyChanged(_onPlayerMoneyChanged);

        // These are plain C# events, so each += here is paired with a -= in _onLeave.
        m_player.objectiveController.onCompleteEvent += _onPlayerObjectiveComplete;
        m_player.objectiveController.onUncompleteEvent += _onPlayerObjectiveUncomplete;
        m_player.objectiveController.onUpdateEvent += _onPlayerObjectiveListUpdate;

        ((PlayerActionController)m_player.actController).onItemMakingEvent += _onPlayerMaking;
        ((PlayerActionController)m_player.actController).onItemMakeCompleteEvent += _onPlayerMakeComplete;

        // Only when scenes exist and none is current yet: switch to the default scene. For a new
        // game, also try three placement targets in order. The || chain stops at the first
        // immediatelyMoveTo that returns true, and the empty block does nothing further.
        if (m_sceneManager.scenes.Count > 0) 
        {
            if (m_sceneManager.currentScene == null)
            {
                m_sceneManager.changeScene(m_sceneManager.defaultScene);

                if (m_mainGame.isLoadSaveData == false)
                {
                    if (m_player.immediatelyMoveTo(2010, 1, 1010) ||
                        m_player.immediatelyMoveTo(2015, 1, 1010) ||
                        m_player.immediatelyMoveTo(2019, 1, 1010))
                    {
                    }
                }
            }
        }

        // A new game schedules the guide; a loaded game never sets the flag here.
        if (m_mainGame.isLoadSaveData == false)
        {
            m_newGameGuide = true;
        }

        // Pushes the current need grades now, so the widgets are correct before any change
        // notification arrives.
        _updatePlayerNeedGrade();

        m_world.eventManager.onEventTriggerEvent += _onEventTrigger;
        m_world.eventManager.onEventResultEvent += _onEventResult;

        // Rebinds the interaction frame's player options to this player on every entry.
        GameUI_InteractMainFrame.instance.uiPlayerOpt.reset(m_player);
    }

    /// <summary>
    /// Undoes _onEnter. Closes panels and tips, destroys floating pop-ups, clears speed-up and
    /// transition state, and releases every subscription registered on entry. It then deactivates
    /// characters, releases the scene manager and loaded assets, and stops audio.
    /// </summary>
    override protected void _onLeave() 
    {
        GameUI_InteractMainFrame.instance.close();

        m_world.eventManager.onEventTriggerEvent -= _onEventTrigger;
        m_world.eventManager.onEventResultEvent -= _onEventResult;

		gameUI.uiSkill.gameObject.SetActive(false);
        gameUI.uiMap.close();
        // Destroys the stat pop-ups and tip objects still parented anywhere under the player's
        // canvas.
        _clearValueUpEffect();

        m_changeSceneState = ChangeSceneState.Null;

        gameUI.uiTextRoller.clear();

        m_onSpeedUpHourDown = false;
        m_onSpeedUpMinuteDown = false;

        GameScene gs = m_sceneManager.currentScene;
        m_sceneManager.releaseSceneEvent(_beforeSceneChange, _onSceneChanged);

        m_player.onLeaveGameSceneStage();

        m_player.releaseMoveEvent(_onPlayerMoveStart, _onPlayerMoveEnded);
        m_player.releaseBuffEvent(_onPlayerBuffUpdate);
        m_player.releasePlayerInfoChangedEvent(_onPlayerConstitutionChanged, 
                                                _onPlayerWisdomChanged, 
                                                _onPlayerCharismaChanged, 
                                                _onPlayerHungerChanged,
                                                _onPlayerSleepChanged,
                                                _onPlayerCleanChanged,
                                                _onPlayerAmusementChanged,
                                                _onPlayerFleeingChanged,
                                                _onPlayerSexChanged, 
                                                _onPlayerSkillLvUp, 
                                                _onPlayerSkillExpAdded, 
                                                _onPlayerGetItemFormula, 
                                                _onPlayerBuffVisible,
                                                _onPlayerNewYearInfoUpdate,
                                                _onPlayerEnterGoods,
                                                _onPlayerLeaveGoods);
        m_player.releaseLeaveSceneEvent(_onPlayerChangeSceneStart);
        m_player.goodsPack.releaseEvent(_onPlayerPackAddItem, 
                                        _onPlayerPackRemoveItem,
                                        null);
        m_player.releaseMoneyChanged(_onPlayerMoneyChanged);

        m_player.objectiveController.onCompleteEvent -= _onPlayerObjectiveComplete;
        m_player.objectiveController.onUncompleteEvent -= _onPlayerObjectiveUncomplete;
        m_player.objectiveController.onUpdateEvent -= _onPlayerObjectiveListUpdate;

        ((PlayerActionController)m_player.actController).onItemMakingEvent -= _onPlayerMaking;
        ((PlayerActionController)m_player.actController).onItemMakeCompleteEvent -= _onPlayerMakeComplete;

        m_characterManager.setActive(false);
        m_sceneManager.release();
        PrefabFactory.instance.releaseAssets();

        // Reset so that the next save load again keeps its saved position on its first scene
        // change.
        m_isLoadPlayerData = false;

        MainGame.instance.stopAudio();

    }

    /// <summary>
    /// Per-frame driver, and the order matters. Input and zoom come first, then the world tick,
    /// then camera and HUD refreshes from the updated state. Transition, tip auto-close, stat
    /// pop-up and tip-queue timers follow, with the dirty-flag rebuilds last.
    /// </summary>
    override protected void _onUpdate(float deltaTime)
    {
        
        // F1 and F2 mirror the minute and hour speed-up buttons: key down starts the speed-up and
        // key up stops it, under the same checks as the on-screen buttons.
        if (Input.GetKeyDown(KeyCode.F1))
        {
            onSpeedUpMinuteBtnDown();
        }

        if (Input.GetKeyDown(KeyCode.F2))
        {
            onSpeedUpHourBtnDown();
        }

        if (Input.GetKeyUp(KeyCode.F1))
        {
            onSpeedUpMinuteBtnUp();
        }

        if (Input.GetKeyUp(KeyCode.F2))
        {
            onSpeedUpHourBtnUp();
        }

        // The reference resolution is 1920x1080 divided by the zoom rate. A rate of 1.25 gives
        // 1536x864, so the UI renders larger.
        if (m_uiZoomRate != m_world.system.ui_zoomRate)
        {
            m_uiZoomRate = m_world.system.ui_zoomRate;
            m_canvasScaler.referenceResolution = new Vector2(1920, 1080) / m_uiZoomRate;
        }

        // Advances game systems before any HUD read, so the widgets below show this frame's
        // values.
        m_world.update(deltaTime);

        if (m_sceneManager.currentScene != null)
        {
            // The map, skill, bag and crafting hotkeys are ignored while typing in the command
            // field, while paused, while an event holds the lock, or during a scene transition.
            if (gameUI.uiCommand.isFocused == false &&
                m_world.system.pause == false &&
                m_world.eventManager.locked == false &&
                m_world.system.player_changeSceneLock == false)
            {
                if (Input.GetKeyUp(KeyCode.M))
                {
                    _onShowMapUIBtnClicked();
                }

                if (Input.GetKeyUp(KeyCode.S))
                {
                    _onShowSkillUIBtnClicked();
                }

                if (Input.GetKeyUp(KeyCode.B))
                {
                    onGoodsPackBtnClicked();
                }

                if (Input.GetKeyUp(KeyCode.A))
                {
                    _onShowMakeUIBtnClicked();
                }
            }

            // A new touch that lands outside every UI element closes the interaction frame and
            // clears the selected action. If the player is allowed to act, it also cancels queued
            // actions and starts moving.
            if(Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) == false)
                {
                    GameUI_InteractMainFrame.instance.close();
                    m_player.currentSelectAct = null;
                    if (m_player.canDoAct == true)
                    {
                        m_player.cancelAllAct();
                        m_player.move();
                    }
                }
            }

            Camera.main.transform.position = m_mainGame.revisePosWithCamera(m_player.transform.position);
        }

        _updateCharacterAttributeUI();
        _updateChangeSceneEvent(deltaTime);

        // A positive timer counts down and closes the tip at zero. Tips shown with timer 0 never
        // enter this branch.
        if (m_tipsTimer > 0)
        {
            m_tipsTimer -= deltaTime;
            if (m_tipsTimer <= 0)
            {
                m_tipsTimer = 0;
                _closeTips();
            }
        }

        // The camera is set again here with a 1.9 unit upward offset. Being the later assignment,
        // this is the position in effect for the frame.
        Camera.main.transform.position = m_mainGame.revisePosWithCamera(m_player.transform.position + new Vector3(0, 1.9f, 0));

        if (m_needUpdateBuffUI)
        {
            m_needUpdateBuffUI = false;
            _resetBuffUI();
        }

        if (m_needUpdateObjectiveUI)
        {
            m_needUpdateObjectiveUI = false;
            _resetObjectiveUI();
        }

        _updateNeedUIShow();

        _updatePlayerAttributeUILimit();
        _updatePlayerNeedValue();


        // Shown once per new game, after the game clock's second value reaches 5 and only if the
        // guide setting is on. The setting is then turned off through setNewGameGuideEnabled.
        if (m_newGameGuide && m_world.system.ui_newGameGuide && m_world.gameTime.second >= 5)
        {
            m_newGameGuide = false;
            m_mainGame.setNewGameGuideEnabled(false);
            GameGuideUI guideUI = PrefabFactory.instance.create<GameGuideUI>(DataPathManager.resPrefabLoadPath + "UI/GameGuide");
            guideUI.play();
        }
        #region 提升显示的物体处理
        // Each stat pop-up reference lives MaxHandleStatObjTime seconds from its first frame.
        // Dropping the reference does not destroy the object; it only makes the next gain of that
        // stat spawn a new pop-up.
        if (ConstitutionUpObj != null)
        {
            HandleConstitutionObjTime += Time.deltaTime;
            if (HandleConstitutionObjTime > MaxHandleStatObjTime)
            {
                ConstitutionUpObj = null;
                HandleConstitutionObjTime = 0;
            }
        }
        if (WisdomUpObj != null)
        {
            HandleWisdomObjTime += Time.deltaTime;
            if (HandleWisdomObjTime > MaxHandleStatObjTime)
            {
                WisdomUpObj = null;
                HandleWisdomObjTime = 0;
            }
        }
        if (CharismaUpObj != null)
        {
            HandleCharismaObjTime += Time.deltaTime;
            if (HandleCharismaObjTime > MaxHandleStatObjTime)
            {
                CharismaUpObj = null;
                HandleCharismaObjTime = 0;
            }
        }
        #endregion
        #region 处理体力提升相关信息
        // Tip queue: once the gap has elapsed, the head tip is activated and removed. First the
        // next tip is placed GetSomeTipsSpaceHeight below the head, so successive tips stack
        // downward. With a 0.5 s spacing, three queued tips appear at frame times close to 0, 0.5
        // and 1.0 s.
        if (PlayerGetSomeTipsList.Count > 0)
        {
            if (PlayerGetSomeTipsCountTime >= GetSomeTipsSpaceTime)
            {
                if (PlayerGetSomeTipsList.Count > 1)
                {
                    PlayerGetSomeTipsList[1].transform.localPosition = new Vector3(PlayerGetSomeTipsList[1].transform.localPosition.x, PlayerGetSomeTipsList[0].transform.localPosition.y - GetSomeTipsSpaceHeight, PlayerGetSomeTipsList[1].transform.localPosition.z);
                }
                PlayerGetSomeTipsList[0].SetActive(true);
                PlayerGetSomeTipsList.RemoveAt(0);
                PlayerGetSomeTipsCountTime = 0f;
            }
            else
            {
                PlayerGetSomeTipsCountTime += Time.deltaTime;
            }
        }
        else
        {
            // Empty queue: keep the timer full and, if any palette colour was handed out, clear
            // every palette flag.
            PlayerGetSomeTipsCountTime = GetSomeTipsSpaceTime;
            if (UseColor)
            {
                for (var i = 0; i < TipsColorCount.Count; i++)
                {
                    TipsColorCount[i] = false;
                }
                UseColor = false;
            }
        }
        #endregion

        _updateMapSkillUIShow();
        gameUI.uiObjectives.update();

        // The tip position is recomputed once after a tip was shown, not every frame.
        if (m_needUpdateTipsUI)
        {
            m_needUpdateTipsUI = false;
            _updateTipsUI();
        }
    }
    override protected void _onPause()
    {
    }
    override protected void _onResume()
    {
    }
    override protected void _onQuit()
    {
    }

    /// <summary>
    /// 开始切换场景(动画)，
    /// 当player进入切换场景点时执行
    /// </summary>
    /// <param name="player"></param>
    /// <param name="gs"></param>
    private void _onPlayerChangeSceneStart(Character player, GameScene gs)
    {
        // Called when the player reaches a scene exit. Closes the interaction frame, stores the
        // destination and begins the fade-in.
        GameUI_InteractMainFrame.instance.close();
        m_nextGameScene = gs;
        openCurtain();
    }

    /// <summary>
    /// Called at the end of the OnChanging wait. Swaps to the stored scene, clears the destination,
    /// saves the game data, releases part of the cached assets, and then starts the fade-out.
    /// </summary>
    private void _onPlayerChangeSceneEnd()
    {
        m_sceneManager.changeScene(m_nextGameScene);
        m_nextGameScene = null;
        MainGame.instance.xml_saveGameData();
        PrefabFactory.instance.releasePartAssets();

        closeCurtain();
    }
    /// <summary>
    /// Starts a transition: closes the map, tips and skill panel, enters OpenCurtain with a full
    /// timer, and locks both the player's actions and the system scene-change flag. That flag also
    /// disables the hotkeys in _onUpdate.
    /// </summary>
    public void openCurtain()
    {
        gameUI.uiMap.close();
        _closeTips();
        gameUI.uiSkill.gameObject.SetActive(false);

        m_changeSceneState = ChangeSceneState.OpenCurtain;
        m_openCurtainTimer = curtainTime;
        m_actUIlocked = true;
        m_player.actController.locked = true;
        m_world.system.player_changeSceneLock = true;
    }
    /// <summary>
    /// Starts the fade-out. If the player has a pending scene-change target action, they are placed
    /// there immediately so the position is final before the curtain clears.
    /// </summary>
    public void closeCurtain()
    {
        m_changeSceneState = ChangeSceneState.CloseCurtain;
        m_closeCurtainTimer = curtainTime;
        if (m_player.chageSceneTargetAct != null)
        {
            m_player.immediatelyMoveTo(m_player.chageSceneTargetAct);
        }
    }
    /// <summary>
    /// Runs once the curtain is fully opaque. Enters the covered wait, resets game speed to 1,
    /// calls changeScene with 1 on the scene manager, and advances game time by the configured
    /// scene-change cost.
    /// </summary>
    private void _onCurtainOpened()
    {
        m_changeSceneState = ChangeSceneState.OnChanging;
        m_changeSceneTimer = changeSceneTime;

        m_world.system.rate_gameTime = 1f;

        m_sceneManager.changeScene(1);
        m_world.onGameTimeUpdate(m_world.system.changeSceneCostTime);
    }
    /// <summary>
    /// End of the fade-out: back to idle, with every lock set in openCurtain released.
    /// </summary>
    private void _onCurtainClosed()
    {
        m_changeSceneState = ChangeSceneState.Null;
        m_player.actController.locked = false;
        m_actUIlocked = false;
        m_world.system.player_changeSceneLock = false;
        
    }

    /// <summary>
    /// Jumps straight into OnChanging with the curtain already opaque and a zero wait, so the next
    /// unpaused update runs _onPlayerChangeSceneEnd with gs. It does not pass through openCurtain,
    /// so this call itself neither closes panels nor sets locks.
    /// </summary>
    public void suddenChangeScene(GameScene gs)
    {
        m_changeSceneState = ChangeSceneState.OnChanging;

        Color cr = gameUI.uiSceneCurtain.color;
        cr.a = 1;
        gameUI.uiSceneCurtain.color = cr;
        m_changeSceneTimer = 0;

        m_world.system.rate_gameTime = 1f;
        m_nextGameScene = gs;
    }
    private void _onPlayerMoveStart()
    {
    }
    private void _onPlayerMoveEnded()
    {
    }

    /// <summary>
    /// Entering a goods object opens the interaction frame for it; leaving one, in the handler
    /// below, closes the frame.
    /// </summary>
    private void _onPlayerEnterGoods(Goods goods)
    {
        GameUI_InteractMainFrame.instance.open(goods);
    }
    private void _onPlayerLeaveGoods(Goods goods)
    {
        GameUI_InteractMainFrame.instance.close();
    }

    /// <summary>
    /// Does nothing unless an action is running. Otherwise it stops the action as a normal end and,
    /// if the player still stands on a goods object, reopens that object's interaction frame.
    /// </summary>
    private void _onPackageFrameClosed()
    {
        if (m_player.actController.currentAct != null)
        {
            m_player.actController.stopAction(ActionController.ActionEndType.ActEnd);
            if(m_player.currentEnterGoods != null)
            {
                _onPlayerEnterGoods(m_player.currentEnterGoods);
            }
        }
    }

    private void _clearValueUpEffect()
    {
        UI_PlayerMainStatUp[] uis = m_player.canvas.GetComponentsInChildren<UI_PlayerMainStatUp>();
        foreach (UI_PlayerMainStatUp ui in uis)
        {
            DestroyObject(ui.gameObject);
        }

        UI_PlayerGetSomeTips[] Uitips = m_player.canvas.GetComponentsInChildren<UI_PlayerGetSomeTips>();
        foreach (UI_PlayerGetSomeTips ui in Uitips)
        {
            DestroyObject(ui.gameObject);
        }
    }


    /// <summary>
    /// Syncs three HUD buttons with what is available. The map needs more than one known scene,
    /// skills need the skill manager visible, and crafting needs at least one known formula. States
    /// are written only when they differ, and the click handlers do nothing while a button is Off.
    /// </summary>
    private void _updateMapSkillUIShow()
    {
        UI_ImageState mapBtnState = gameUI.uiMapBtn.GetComponent<UI_ImageState>();
        if (m_player.subInfo.sceneList.Count > 1)
        {
            if (mapBtnState.state == UI_ImageState.State.Off)
            {
                mapBtnState.state = UI_ImageState.State.On;
            }
        }
        else if (mapBtnState.state == UI_ImageState.State.On)
        {
            mapBtnState.state = UI_ImageState.State.Off;
        }

        UI_ImageState skillBtnState = gameUI.uiSkillBtn.GetComponent<UI_ImageState>();
        if (m_player.skillManager.visible)
        {
            if (skillBtnState.state == UI_ImageState.State.Off)
            {
                skillBtnState.state = UI_ImageState.State.On;
            }
        }
        else if (skillBtnState.state == UI_ImageState.State.On)
        {
            skillBtnState.state = UI_ImageState.State.Off;
        }

        UI_ImageState makeBtnState = gameUI.uiMakeBtn.GetComponent<UI_ImageState>();
        if (m_player.subInfo.itemFormulaList.Count > 0)
        {
            if (makeBtnState.state == UI_ImageState.State.Off)
            {
                makeBtnState.state = UI_ImageState.State.On;
            }
        }
        else if (makeBtnState.state == UI_ImageState.State.On)
        {
            makeBtnState.state = UI_ImageState.State.Off;
        }
    }

    /// <summary>
    /// Shows the amusement, feeling and sex need widgets only while the matching lock attribute
    /// equals exactly 1. SetActive is called only when visibility actually changes.
    /// </summary>
    private void _updateNeedUIShow()
    {
        if (m_player.info.AmusementLock.value == 1)
        {
            if (gameUI.uiNeedAmusement.isActiveAndEnabled == false)
            {
                gameUI.uiNeedAmusement.gameObject.SetActive(true);
            }
        }
        else
        {
            if (gameUI.uiNeedAmusement.isActiveAndEnabled)
            {
                gameUI.uiNeedAmusement.gameObject.SetActive(false);
            }
        }

        if (m_player.info.FeelingLock.value == 1)
        {
            if (gameUI.uiNeedFeeling.isActiveAndEnabled == false)
            {
                gameUI.uiNeedFeeling.gameObject.SetActive(true);
            }
        }
        else
        {
            if (gameUI.uiNeedFeeling.isActiveAndEnabled)
            {
                gameUI.uiNeedFeeling.gameObject.SetActive(false);
            }
        }

        if (m_player.info.SexualityLock.value == 1)
        {
            if (gameUI.uiNeedSex.isActiveAndEnabled == false)
            {
                gameUI.uiNeedSex.gameObject.SetActive(true);
            }
        }
        else
        {
            if (gameUI.uiNeedSex.isActiveAndEnabled)
            {
                gameUI.uiNeedSex.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Pushes all six need grades at once. Each per-need change handler below updates only its own
    /// widget.
    /// </summary>
    private void _updatePlayerNeedGrade()
    {
        gameUI.uiNeedHunger.onGradeUpdate((int)m_player.info.Hunger.grade);
        gameUI.uiNeedSleep.onGradeUpdate((int)m_player.info.Sleep.grade);
        gameUI.uiNeedClean.onGradeUpdate((int)m_player.info.Clean.grade);
        gameUI.uiNeedAmusement.onGradeUpdate((int)m_player.info.Amusement.grade);
        gameUI.uiNeedFeeling.onGradeUpdate((int)m_player.info.Feeling.grade);
        gameUI.uiNeedSex.onGradeUpdate((int)m_player.info.Sexuality.grade);
    }

    /// <summary>
    /// Feeds every need widget its current fill ratio, once per frame.
    /// </summary>
    private void _updatePlayerNeedValue()
    {
        gameUI.uiNeedHunger.onValueUpdate((float)m_player.info.Hunger.ratio);
        gameUI.uiNeedSleep.onValueUpdate((float)m_player.info.Sleep.ratio);
        gameUI.uiNeedClean.onValueUpdate((float)m_player.info.Clean.ratio);
        gameUI.uiNeedAmusement.onValueUpdate((float)m_player.info.Amusement.ratio);
        gameUI.uiNeedFeeling.onValueUpdate((float)m_player.info.Feeling.ratio);
        gameUI.uiNeedSex.onValueUpdate((float)m_player.info.Sexuality.ratio);
    }

    private void _onPlayerNewYearInfoUpdate()
    {

    }

    /// <summary>
    /// Grade-change handler. Only the grade is forwarded; the bar fill is refreshed every frame
    /// from the ratio by _updatePlayerNeedValue.
    /// </summary>
    private void _onPlayerHungerChanged(double val, int grade)
    {
        gameUI.uiNeedHunger.onGradeUpdate(grade);
    }

    private void _onPlayerSleepChanged(double val, int grade)
    {
        gameUI.uiNeedSleep.onGradeUpdate(grade);
    }

    private void _onPlayerCleanChanged(double val, int grade)
    {
        gameUI.uiNeedClean.onGradeUpdate(grade);
    }

    private void _onPlayerAmusementChanged(double val, int grade)
    {
        gameUI.uiNeedAmusement.onGradeUpdate(grade);
    }

    private void _onPlayerFleeingChanged(double val, int grade)
    {
        gameUI.uiNeedFeeling.onGradeUpdate(grade);
    }

    private void _onPlayerSexChanged(double val, int grade)
    {
        gameUI.uiNeedSex.onGradeUpdate(grade);
    }

    
    /// <summary>
    /// Only positive gains produce a pop-up. Gains arriving while the reference from an earlier
    /// gain is still held add to that same pop-up; otherwise a new type 1 pop-up is created.
    /// </summary>
    private void _onPlayerConstitutionChanged(double add)
    {
        if (add <= 0) return;
        if (ConstitutionUpObj == null)
        {
            ConstitutionUpObj = _CreatePlayerStatUpObj(1);
        }
        UI_PlayerMainStatUp ui = ConstitutionUpObj.GetComponent<UI_PlayerMainStatUp>();
        ui.AddExp(add);
    }

    /// <summary>
    /// Same accumulation rule as constitution, using pop-up type 2 and its own timer.
    /// </summary>
    private void _onPlayerWisdomChanged(double add)
    {
        if (add <= 0) return;
        if (WisdomUpObj == null)
        {
            WisdomUpObj = _CreatePlayerStatUpObj(2);
        }
        UI_PlayerMainStatUp ui = WisdomUpObj.GetComponent<UI_PlayerMainStatUp>();
        ui.AddExp(add);
    }

    /// <summary>
    /// Same accumulation rule as constitution, using pop-up type 3 and its own timer.
    /// </summary>
    private void _onPlayerCharismaChanged(double add)
    {
        if (add <= 0) return;
        if (CharismaUpObj == null)
        {
            CharismaUpObj = _CreatePlayerStatUpObj(3);
        }
        UI_PlayerMainStatUp ui = CharismaUpObj.GetComponent<UI_PlayerMainStatUp>();
        ui.AddExp(add);
    }

    /// <summary>
    /// 创建状态显示组件
    /// </summary>
    /// <param name="Type">1体质2智力3魅力</param>
    private GameObject _CreatePlayerStatUpObj(int Type)
    {
        var obj = Instantiate(StatUpObj);
        var ig = obj.GetComponent<Image>();
        // Each type's tint is an RGBA built from 0-255 components, all at alpha 220/255. Any type
        // other than 1 to 3 keeps the prefab's own colour.
        switch (Type)
        {
            case 1: { ig.color = new Color(229f / 255f, 71f / 255f, 0f / 255f, 220f / 255f); }break;
            case 2: { ig.color = new Color(31f / 255f, 102f / 255f, 219f / 255f, 220f / 255f); }break;
            case 3: { ig.color = new Color(210f / 255f, 68f / 255f, 206f / 255f, 220f / 255f); }break;
        }
        
        // Parented without keeping world position, then offset at random. Random.Range with int
        // arguments excludes the upper bound, so x is -50..49 and y is -200..-151.
        obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
        float x = UnityEngine.Random.Range(-50, 50);
        float y = UnityEngine.Random.Range(-200, -150);
        obj.transform.localPosition = new Vector3(x, y);
        return obj;
    }

    /// <summary>
    /// 取一个未使用的颜色
    /// </summary>
    private Color _GetSomeTipsGetColor()
    {
        // Collects the palette indices whose flag is false and picks a random position among them,
        // 0..Count-1. It marks that a colour was taken, which makes the update loop reset all
        // flags once the queue drains. The colour returned is read from GetSomeTipsColor at that
        // position.
        var TempList = new List<int>();
        foreach (var num in TipsColorCount.Keys)
        {
            if (TipsColorCount[num] == false)
            {
                TempList.Add(num);
            }
        }
        int x = UnityEngine.Random.Range(0, TempList.Count);
        UseColor = true;
        return GetSomeTipsColor[x];
    }

    /// <summary>
    /// Buff可见时通知
    /// </summary>
    /// <param name="bf"></param>
    private void _onPlayerBuffVisible(Buff bf)
    {
        //创建物体
        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
        // Queued tips start inactive under the tips group at y 80, with x in -100..99. The update
        // loop activates them one by one and restacks their y as they appear.
        obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
        //随机位置
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        //显示信息
        string Describe = "查出病症";
        string LvDescribe = bf.buffData.name;
        PGST.SetTips(0, Describe, LvDescribe);
        PlayerGetSomeTipsList.Add(obj);
    }

    /// <summary>
    /// 技能升级事件
    /// </summary>
    private void _onPlayerSkillLvUp(Skill sk, int oldLv, int newLv)
    {
        // Creates the level-up pop-up centred in the tips group and destroys every per-skill
        // experience pop-up. The dictionary keeps those entries; _onPlayerSkillExpAdded later sees
        // them compare equal to null and replaces them.
        SkillLvUpRecord = Instantiate(SkillLvUpObj);
        //消掉技能的Item显示
        foreach (var key in HandSkillObj.Keys)
        {
            Destroy(HandSkillObj[key].gameObject);
        }
        var icon = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "SkillIcon/" + sk.subData.icon);
        SkillLvUpRecord.transform.FindChild("Icon").GetComponent<Image>().sprite = icon;
        SkillLvUpRecord.transform.SetParent(PlayerGetSomeTipsGroup, false);
        SkillLvUpRecord.transform.localPosition = new Vector3(0, 0);
    }
    /// <summary>
    /// 技能加经验：显示特效图
    /// </summary>
    /// <param name="sk"></param>
    /// <param name="add"></param>
    private void _onPlayerSkillExpAdded(Skill sk, int add)
    {
        // Always pushes a progress tip showing the skill's fraction toward its next level. For
        // example, 30 of 120 experience gives 0.25.
        var icon = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "SkillIcon/" + sk.subData.icon);
        ProgressTipManagerUI.instance.PushProgressTips(icon ,sk.skillName + " Lv." + sk.level, (float)sk.currentExp / sk.nextMaxExp,sk);  
        // While a level-up pop-up exists, gains clear the per-skill pop-ups instead of updating
        // them. Unity compares a destroyed object equal to null, so this branch ends once that
        // pop-up is gone.
        if (SkillLvUpRecord != null)
        {
            //消掉技能的Item显示
            foreach (var key in HandSkillObj.Keys)
            {
                Destroy(HandSkillObj[key].gameObject);
            }
            return;
        }

        // Entries whose pop-up has been destroyed are removed so that a fresh one is created
        // below. Otherwise gains keep accumulating on the existing pop-up for that skill name.
        if (HandSkillObj.ContainsKey(sk.skillName))//存在技能显示组件
        {
            if (HandSkillObj[sk.skillName] == null)//技能显示组件已被销毁
            {
                HandSkillObj.Remove(sk.skillName);
            }
        }

        if (!HandSkillObj.ContainsKey(sk.skillName))
        {
            //新建技能显示组件
            HandSkillObj.Add(sk.skillName, Instantiate(SkillExpUpObj));
            if (icon != null)
                HandSkillObj[sk.skillName].GetComponent<Image>().sprite = icon;
            HandSkillObj[sk.skillName].transform.SetParent(PlayerGetSomeTipsGroup, false);
            // The new per-skill pop-up gets a random offset with x in -150..149 and y in
            // -200..-101.
            float x = UnityEngine.Random.Range(-150, 150);
            float y = UnityEngine.Random.Range(-200, -100);
            HandSkillObj[sk.skillName].transform.localPosition = new Vector3(x, y);
        }
        UI_PlayerMainStatUp ui = HandSkillObj[sk.skillName].GetComponent<UI_PlayerMainStatUp>();
        ui.AddExp(add);
    }

    /// <summary>
    /// Called repeatedly while an item is being made. Shows the formula icon and name with the
    /// current progress rate as a progress tip.
    /// </summary>
    private void _onPlayerMaking(GameItemMakeAction entry, float rate)
    {
        var icon = PrefabFactory.instance.getSprite
            (DataPathManager.resPrefabLoadPath + "Sprites/Think/" + entry.formulaData.icon);
        ProgressTipManagerUI.instance.PushProgressTips(icon, entry.formulaData.name, rate, entry.formulaData);
    }

    /// <summary>
    /// 道具制作完成事件
    /// </summary>
    private void _onPlayerMakeComplete(string itemName, int level)
    {
        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
        obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        string Describe = "制作完成";
        string LvDescribe = itemName;
        // Appends one star per level; for example, level 3 turns the name into the name followed
        // by three stars. A level of 0 or less adds none.
        if (level > 0)
        {
            for (int i = 0; i < level; i++)
            {
                LvDescribe += "★";
            }
        }
        PGST.SetTips(0, Describe, LvDescribe);
        PlayerGetSomeTipsList.Add(obj);
    }

    /// <summary>
    /// 技能配方学习事件
    /// </summary>
    /// <param name="data"></param>
    private void _onPlayerGetItemFormula(ItemFormulaData data)
    {
        // Queues a style 0 tip naming the formula that was just learned.
        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
        obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        string Describe = "习得配方";
        string LvDescribe = data.name;
        PGST.SetTips(0, Describe, LvDescribe);
        PlayerGetSomeTipsList.Add(obj);
    }

    /// <summary>
    /// 金钱增减时通知
    /// </summary>
    /// <param name="addMoney"></param>
    private void _onPlayerMoneyChanged(double addMoney)
    {
        // Any non-positive change, including zero, uses the loss caption. The amount shown is the
        // absolute value, so -25.5 appears as 25.5.
        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
        obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        string Describe = "";
        if (addMoney > 0) Describe = "获得金钱";
        else Describe = "失去金钱";
        string LvDescribe = Mathf.Abs((float)addMoney).ToString();
        PGST.SetTips(2, Describe, LvDescribe);
        PlayerGetSomeTipsList.Add(obj);
    }

    /// <summary>
    /// 尝试将道具转换为金钱
    /// </summary>
    /// <param name="ig"></param>
    private int _tryGetMoneyItem(ItemGoods ig)
    {
        // A goods name counts as money when its last character is '卢' and the remainder parses as
        // an int. For example, '50卢' yields 50; every other name yields 0.
        string itemName = ig.uName;
        if (itemName.Last() == '卢')
        {
            itemName = itemName.Remove(itemName.Length - 1);
            int add;
            if (int.TryParse(itemName, out add))
            {
                return add;
            }
        }
        return 0;
    }

    private void _onPlayerPackAddItem(ItemGoods ig, double count)
    {
        // Money goods are added to the player's money and destroyed instead of staying in the bag.
        // Other items queue a tip with their icon, and a positive count is appended as an integer
        // percentage, so 37.6 shows as [37%].
        int money = _tryGetMoneyItem(ig);
        if (money > 0)
        {
            m_player.money += money;
            ig.destroy();
        }
        else
        {
            var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
            obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
            float x = UnityEngine.Random.Range(-100, 100);
            float y = 80;
            obj.transform.localPosition = new Vector3(x, y);
            UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
            string LvDescribe = ig.uName;
            if (count > 0)
            {
                LvDescribe += "[" + ((int)count).ToString() + "%]";
            }
            var icon = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + ig.itemId);
            PGST.SetTips(0, "获得道具", LvDescribe, icon);
            PlayerGetSomeTipsList.Add(obj);
        }
    }

    private void _onPlayerPackRemoveItem(ItemGoods ig, double count)
    {
        // Money goods produce no removal tip, mirroring how _onPlayerPackAddItem converts them on
        // arrival.
        if (_tryGetMoneyItem(ig) > 0)
        {
            return;
        }

        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
        obj.transform.SetParent(PlayerGetSomeTipsGroup, false);
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        string LvDescribe = ig.uName;
        PGST.SetTips(0, "失去道具", LvDescribe);
        PlayerGetSomeTipsList.Add(obj);
    }

    /// <summary>
    /// Forwards a full-bag notification for the given item data to the player.
    /// </summary>
    private void _onPlayerPackFull(ItemData it)
    {
        m_player.onPackFull(it);
    }

    /// <summary>
    /// When an event fires and the player has no current action, their booking is cancelled and
    /// they leave any goods. Tips, map and skill panel are closed in every case.
    /// </summary>
    private void _onEventTrigger(EventData ed)
    {
        if (m_player.actController.currentAct == null)
        {
            m_player.cancelBook();
            m_player.leaveGoods();
        }

        _closeTips();
        gameUI.uiMap.close();
        gameUI.uiSkill.gameObject.SetActive(false);
    }

    private void _onEventResult(EventResult er, List<string> descs)
    {
        // One colour is picked per event result and shared by all its description lines, so the
        // lines read as one group. These tips go under the player's canvas rather than the tips
        // group.
        var color = _GetSomeTipsGetColor();
        foreach (var item in descs)
        {
            var obj = Instantiate(PlayerGetSomeTips);
            obj.SetActive(false);
            obj.transform.SetParent(m_player.canvas.transform, false);
            float x = UnityEngine.Random.Range(-100, 100);
            float y = 80;
            obj.transform.localPosition = new Vector3(x, y);
            UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
            string LvDescribe = item;
            PGST.SetTips(1, er.eventName + " 事件修正", LvDescribe);
            PGST.SetColor(color);
            PlayerGetSomeTipsList.Add(obj);
        }
    }

    /// <summary>
    /// Queues a headline tip with the objective's name, followed by one reward line per effect
    /// description, all sharing a single palette colour.
    /// </summary>
    private void _onPlayerObjectiveComplete(ObjectiveData.Objective current, List<string> effectDescList)
    {
        var color = _GetSomeTipsGetColor();
        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);

        obj.transform.SetParent(m_player.canvas.transform, false);
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        string Describe = "目标完成!";
        string LvDescribe = current.name;
        PGST.SetTips(0, Describe, LvDescribe);
        PGST.SetColor(color);
        PlayerGetSomeTipsList.Add(obj);

        foreach (var item in effectDescList)
        {
            var obj2 = Instantiate(PlayerGetSomeTips);
            obj2.SetActive(false);
            obj2.transform.SetParent(m_player.canvas.transform, false);
            float x2 = UnityEngine.Random.Range(-100, 100);
            float y2 = 80;
            obj2.transform.localPosition = new Vector3(x2, y2);
            UI_PlayerGetSomeTips PGST2 = obj2.GetComponent<UI_PlayerGetSomeTips>();
            string Describe2 = current.name + " 目标奖励";
            string LvDescribe2 = item;
            PGST2.SetTips(1, Describe2, LvDescribe2);
            PGST2.SetColor(color);
            PlayerGetSomeTipsList.Add(obj2);
        }

    }

    /// <summary>
    /// Mirrors the completion handler, with the failure headline and correction captions.
    /// </summary>
    private void _onPlayerObjectiveUncomplete(ObjectiveData.Objective current, List<string> effectDescList)
    {
        var color = _GetSomeTipsGetColor();
        var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
        obj.transform.SetParent(m_player.canvas.transform, false);
        float x = UnityEngine.Random.Range(-100, 100);
        float y = 80;
        obj.transform.localPosition = new Vector3(x, y);
        UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
        string Describe = "目标未完成...";
        string LvDescribe = current.name;
        PGST.SetTips(0, Describe, LvDescribe);
        PGST.SetColor(color);
        PlayerGetSomeTipsList.Add(obj);

        foreach (var item in effectDescList)
        {
            var obj2 = Instantiate(PlayerGetSomeTips);
            obj2.SetActive(false);
            obj2.transform.SetParent(m_player.canvas.transform, false);
            float x2 = UnityEngine.Random.Range(-100, 100);
            float y2 = 80;
            obj2.transform.localPosition = new Vector3(x2, y2);
            UI_PlayerGetSomeTips PGST2 = obj2.GetComponent<UI_PlayerGetSomeTips>();
            string Describe2 = current.name + " 未完成修正";
            string LvDescribe2 = item;
            PGST2.SetTips(1, Describe2, LvDescribe2);
            PGST2.SetColor(color);
            PlayerGetSomeTipsList.Add(obj2);
        }

    }
    /// <summary>
    /// Every list change flags the objective panel for rebuild; only type 0 also queues a tip
    /// naming the objective.
    /// </summary>
    private void _onPlayerObjectiveListUpdate(int type, ObjectiveData.Objective objt)
    {
        m_needUpdateObjectiveUI = true;
        if (type == 0)
        {
            var obj = Instantiate(PlayerGetSomeTips); obj.SetActive(false);
            obj.transform.SetParent(m_player.canvas.transform, false);
            float x = UnityEngine.Random.Range(-100, 100);
            float y = 80;
            obj.transform.localPosition = new Vector3(x, y);
            UI_PlayerGetSomeTips PGST = obj.GetComponent<UI_PlayerGetSomeTips>();
            string LvDescribe = objt.name;
            PGST.SetTips(0, "获得目标", LvDescribe);
            PlayerGetSomeTipsList.Add(obj);
        }

    }

    /// <summary>
    /// Adds FlashValue to the image's alpha and keeps its RGB, so repeated calls accumulate.
    /// </summary>
    private void FillBarFlash(Image Pic, float FlashValue)
    {
        Pic.color = new Color(Pic.color.r, Pic.color.g, Pic.color.b, Pic.color.a + FlashValue);
    }


    /// <summary>
    /// Starting any player action closes the interaction frame.
    /// </summary>
    private void _onPlayerActionStart(Action act)
    {
        GameUI_InteractMainFrame.instance.close();
    }

    /// <summary>
    /// Ending an action resets game speed to normal, except for actions owned by a Gateway, which
    /// leave the current rate unchanged.
    /// </summary>
    private void _onPlayerActionEnded(Action act, ActionController.ActionEndType type)
    {
        if (act.managerPart is Gateway)
        {
            return;
        }

        GameWorldManager.instance.system.rate_gameTime = 1;
    }

    /// <summary>
    /// Rebuilds the buff bar. First it destroys every existing button, releasing its listener and
    /// hiding the tip if that button owned it. Then it creates one button per visible buff from the
    /// player's buff controller and from its item buff controller.
    /// </summary>
    private void _resetBuffUI()
    {
        // clear btn
        for (int i=0; i< gameUI.uiBuffBtnGroup.childCount; ++ i)
        {
            GameObject go = gameUI.uiBuffBtnGroup.GetChild(i).gameObject;
            if (m_uiCurrentBuffBtn != null && m_uiCurrentBuffBtn.gameObject == go)
            {
                m_uiCurrentBuffBtn = null;
                gameUI.uiTips.gameObject.SetActive(false);
            }

            // The listener is released before the button is destroyed, so none of its delegates
            // outlive the button.
            EventTriggerListener.Get(go).release();
            Destroy(go);
        }

        foreach(List<Buff> buffArray in m_player.buffController.buffClassDist.Values)
        {
            foreach (Buff buff in buffArray)
            {
                if (buff.visible)
                {
                    // Cloned from the uiObjBuffBtn template. The button name and its label both
                    // take the buff's display name.
                    Button btn = Instantiate(uiObjBuffBtn);
                    btn.GetComponent<RectTransform>().SetParent(gameUI.uiBuffBtnGroup, false);

                    Text text = btn.GetComponentInChildren<Text>();

                    btn.name = buff.buffData.name;
                    text.fontSize = fontSize_buff;
                    text.text = btn.name;

                    // These delegates capture this iteration's buff and btn. Pressing shows that
                    // buff's name and description; releasing closes the tip only if this button
                    // opened it.
                    EventTriggerListener.Get(btn.gameObject).onUp += delegate() {
                        _onBuffButtonUp(btn.gameObject);
                    };
                    EventTriggerListener.Get(btn.gameObject).onDown += delegate() {
                        _onBuffButtonDown(buff, btn);
                    };
                }
            }
        }

        // Item-granted buffs are listed after the player's own, with the same button setup.
        foreach (List<Buff> buffArray in m_player.buffController.itemBuffController.buffClassDist.Values)
        {
            foreach (Buff buff in buffArray)
            {
                if (buff.visible)
                {
                    Button btn = Instantiate(uiObjBuffBtn);
                    btn.GetComponent<RectTransform>().SetParent(gameUI.uiBuffBtnGroup, false);

                    Text text = btn.GetComponentInChildren<Text>();

                    btn.name = buff.buffData.name;
                    text.fontSize = fontSize_buff;
                    text.text = btn.name;

                    EventTriggerListener.Get(btn.gameObject).onUp += delegate()
                    {
                        _onBuffButtonUp(btn.gameObject);
                    };
                    EventTriggerListener.Get(btn.gameObject).onDown += delegate()
                    {
                        _onBuffButtonDown(buff, btn);
                    };
                }
            }
        }
    }

    private void _resetObjectiveUI()
    {
        gameUI.uiObjectives.reset();
    }

    /// <summary>
    /// Advances the transition by one frame. Nothing moves while paused or during an event, so a
    /// fade freezes part-way. For example, with curtainTime 0.3 and 0.1 s elapsed, 0.2 remains and
    /// fade-in progress is 1 - 0.2/0.3 ≈ 0.33.
    /// </summary>
    private void _updateChangeSceneEvent(float deltaTime)
    {
        if (m_world.system.pause ||
            m_world.eventManager.onEvent)
        {
            return;
        }

        if (m_changeSceneState == ChangeSceneState.OpenCurtain)
        {
            m_openCurtainTimer -= deltaTime;
            Color cr = gameUI.uiSceneCurtain.color;

            if (m_openCurtainTimer <= 0)
            {
                m_openCurtainTimer = 0;
                cr.a = 1;
                gameUI.uiSceneCurtain.color = cr;
                _onCurtainOpened();
            }
            else
            {
                // Fade-in maps progress from 0 to 1 through curve_fastSlow. At the end, alpha is
                // forced to exactly 1 before _onCurtainOpened runs.
                cr.a = Func.curve_fastSlow(1 - m_openCurtainTimer / curtainTime);
                gameUI.uiSceneCurtain.color = cr;
            }
        }
        else if (m_changeSceneState == ChangeSceneState.OnChanging)
        {
            // Covered wait. Once changeSceneTime has elapsed the swap runs. A timer already at
            // zero, as left by suddenChangeScene, fires on the first unpaused frame.
            m_changeSceneTimer -= deltaTime;
            if (m_changeSceneTimer <= 0)
            {
                m_changeSceneTimer = 0;
                _onPlayerChangeSceneEnd();
            }
        }
        else if (m_changeSceneState == ChangeSceneState.CloseCurtain)
        {
            m_closeCurtainTimer -= deltaTime;
            Color cr = gameUI.uiSceneCurtain.color;

            if (m_closeCurtainTimer <= 0)
            {
                m_closeCurtainTimer = 0;
                cr.a = 0;
                gameUI.uiSceneCurtain.color = cr;
                _onCurtainClosed();
            }
            else
            {
                // Fade-out feeds the remaining fraction, falling from 1 to 0, to curve_slowFast.
                // At the end, alpha is forced to exactly 0 before the locks are released.
                cr.a = Func.curve_slowFast(m_closeCurtainTimer / curtainTime);
                gameUI.uiSceneCurtain.color = cr;
            }
        }
    }

    /// <summary>
    /// Each primary attribute shows grade minus one stars and a bar filled to the progress within
    /// the current grade.
    /// </summary>
    private void _updatePlayerAttributeUILimit()
    {
        AttributeGradeValue agv = m_player.info.Constitution;

        _updatePlayerAttributeStarUI((int)agv.grade, gameUI.uiConstitutionStar);
        // For example, a ratioInGrade of 0.4 fills 40% of the bar. At maxGrade the bar shows full
        // whatever the ratio.
        gameUI.uiConstitution.value = (agv.grade == agv.maxGrade) ? 1.0f : (float)agv.ratioInGrade;

        agv = m_player.info.Wisdom;
        _updatePlayerAttributeStarUI((int)agv.grade, gameUI.uiWisdomStar);
        gameUI.uiWisdom.value = (agv.grade == agv.maxGrade) ? 1.0f : (float)agv.ratioInGrade;

        agv = m_player.info.Charisma;
        _updatePlayerAttributeStarUI((int)agv.grade, gameUI.uiCharismaStar);
        gameUI.uiCharisma.value = (agv.grade == agv.maxGrade) ? 1.0f : (float)agv.ratioInGrade;
    }

    /// <summary>
    /// Rebuilds the stars only when the child Image count differs from grade minus one; grade 4
    /// needs 3 stars. Destroy takes effect at the end of the frame, so the next frame counts only
    /// the new stars.
    /// </summary>
    private void _updatePlayerAttributeStarUI(int lv, GridLayoutGroup grid)
    {
        lv -= 1;
        Image[] imangeArr = grid.GetComponentsInChildren<Image>();
        if (imangeArr.Length != lv)
        {
            foreach(Image image in imangeArr)
            {
                Destroy(image.gameObject);
            }

            for (int i = 0; i < lv; ++ i)
            {
                Image star = PrefabFactory.instance.create<Image>(DataPathManager.resPrefabLoadPath + "UI/Star1");
                star.transform.SetParent(grid.transform, false);
            }
        }
    }

    /// <summary>
    /// Only flags the buff bar; the rebuild happens once in the next update.
    /// </summary>
    private void _onPlayerBuffUpdate()
    {
        m_needUpdateBuffUI = true;
    }

    private void _beforeSceneChange()
    {

    }

    /// <summary>
    /// After a scene swap, if the scene has a gateway, the player is placed with immediatelyMoveTo
    /// on the current scene. The first change after loading a save is the exception and keeps the
    /// loaded position. The buff bar is then flagged for rebuild.
    /// </summary>
    private void _onSceneChanged()
    {
		
        if (m_sceneManager.currentScene.gateway != null)
        {
            if (m_mainGame.isLoadSaveData == true && m_isLoadPlayerData == false)
            {
                m_isLoadPlayerData = true;
            }
            else 
            {
                m_player.immediatelyMoveTo(m_sceneManager.currentScene);
            }
        }

        _onSceneChangedUpdate();
        _onPlayerBuffUpdate(); //update buff.
    }

    private void _onSceneChangedUpdate()
    {
    }

    /// <summary>
    /// Formats seconds as zero-padded minutes and hours. After 24 hours it prefixes the day count
    /// modulo 4, and after four such days their count divided by 4. For example, 90000 s gives 1500
    /// min, so '00分', then 25 h gives '01时 00分', then 25/24 ≈ 1.04 gives '1季 01时 00分'.
    /// </summary>
    private string _secondToDateText(float sec)
    {
        float sec0 = sec / 60;
        int x = (int)sec0 % 60;
        string time = (x < 10 ? "0" + x.ToString() : x.ToString()) + "分";
        if (sec0 >= 60)
        {
            float sec1 = sec0 / 60;
            x = (int)sec1 % 24;
            time = (x < 10 ? "0" + x.ToString() : x.ToString()) + "时 " + time;
            if (sec1 >= 24)
            {
                float sec2 = sec1 / 24;
                time = ((int)(sec2 % 4)).ToString() + "季 " + time;
                if (sec2 >= 4)
                {
                    time = ((int)sec2 / 4).ToString() + "年 " + time;
                }
            }
        }

        return time;
    }

    /// <summary>
    /// Places the tip beside the pointer, on the side facing the screen centre, and clamps it
    /// vertically inside the canvas. It then shifts from a bottom-left origin to centre-based local
    /// space.
    /// </summary>
    private void _updateTipsUI()
    {
        Vector3 referenceResolution = gameUI.size;
        float x_rate = referenceResolution.x / Screen.currentResolution.width;
        float y_rate = referenceResolution.y / Screen.currentResolution.height;

        Vector2 globalTipsSizeDelta = gameUI.uiTips.sizeDelta;

        Vector3 mousePos = Func.ScreenToUICanvasPoint(Input.mousePosition, gameUI.size);
        mousePos.z = gameUI.uiTips.localPosition.z;

        // Gaps are 50 and 10 units, scaled by the canvas-to-screen ratio. With a 1920-wide canvas
        // on a 1920-wide screen, the horizontal gap stays 50.
        float gap = 50 * x_rate;
        float top_gap = 10 * y_rate;

        // For a 380-wide tip with the pointer at x 1500 on a 1920 canvas: 1500 lies in the right
        // half, so x = 1500 - 50 - 190 = 1260.
        mousePos.x += mousePos.x > referenceResolution.x * 0.5f ? -gap - globalTipsSizeDelta.x * 0.5f : gap + globalTipsSizeDelta.x * 0.5f;

        // Keeps the whole tip inside the canvas with a top_gap margin. A 1080-high canvas,
        // 200-high tip and 10 gap give y between 110 and 970.
        float topLimit = referenceResolution.y - globalTipsSizeDelta.y * 0.5f - top_gap;
        float bottomLimit = top_gap + globalTipsSizeDelta.y * 0.5f;

        if (mousePos.y > topLimit)
        {
            mousePos.y = topLimit;
        }
        else if (mousePos.y < bottomLimit)
        {
            mousePos.y = bottomLimit;
        }

        // Subtracting half the reference size makes the position relative to the canvas centre;
        // the example above ends at local x 300.
        gameUI.uiTips.localPosition = mousePos - referenceResolution * 0.5f;
    }

    /// <summary>
    /// Shows the text tip. Timer 0 keeps it open until closed, while a positive timer lets
    /// _onUpdate close it automatically. Its position is set on the next update through
    /// m_needUpdateTipsUI.
    /// </summary>
    private void _showTips(string[] strs, float timer = 0)
    {
        m_needUpdateTipsUI = true;
        gameUI.uiTips.gameObject.SetActive(true);
        gameUI.uiTips.GetComponent<Image>().color = tips_bkgColor;

        m_tipsTimer = timer;

        List<UITextData> textDataArr = new List<UITextData>();
        for (int i = 0; i < strs.Length; ++ i)
        {
            UITextData td = new UITextData();
            td.text = strs[i];
            td.fontSize = tips_fontSize;
            td.color = tips_descColor;

            textDataArr.Add(td);
        }

        if (textDataArr.Count > 1)
        {
            textDataArr[0].fontSize = tips_titleFontSize;
            textDataArr[0].color = tips_titleColor;
        }

        m_uiAdaptiveTextBox.setWidth(tips_width);
        m_uiAdaptiveTextBox.minHeight = tips_minHeight;

        m_uiAdaptiveTextBox.setText(textDataArr);
    }

    /// <summary>
    /// Opens the attribute chart tip and passes the title, description and stat to
    /// StatTipUI.SoftingChart.
    /// </summary>
    private void _showStatTips(string Title, string Desc, StatType St)
    {
        m_needUpdateTipsUI = true;
        gameUI.StatTips.gameObject.SetActive(true);

        gameUI.StatTips.GetComponent<StatTipUI>().SoftingChart(Title,Desc,St);

    }

    /// <summary>
    /// Hides both kinds of tip and destroys every child under the chart area, so the next attribute
    /// tip starts from an empty chart.
    /// </summary>
    private void _closeTips()
    {
        gameUI.uiTips.gameObject.SetActive(false);
        gameUI.StatTips.gameObject.SetActive(false);
        var charts = gameUI.StatTips.GetComponent<StatTipUI>().uiChartArea;

        foreach (Transform chart in charts)
        {
            DestroyObject(chart.gameObject);
        }
    }

    /// <summary>
    /// Toggles the bag: when openPlayerPack returns false, the interaction frame is closed instead.
    /// </summary>
    public void onGoodsPackBtnClicked()
    {
        if(GameUI_InteractMainFrame.instance.openPlayerPack() == false){
            GameUI_InteractMainFrame.instance.close();
        }
    }

    private void _setCurrentSpeedUpBtn(bool isTop)
    {
    }

    private void _onSpeedUpTopEnter()
    {
        _setCurrentSpeedUpBtn(true);
    }

    private void _onSpeedUpBottomEnter()
    {
        _setCurrentSpeedUpBtn(false);
    }

    /// <summary>
    /// Ignored during curtain fades. A successful doCurrentAction lets the speed-up proceed even
    /// when paused or speed-up locked; otherwise either condition cancels it. The rate becomes
    /// gameTimeMaxSpeedUp, doubled when the current action's data ClassId is 1010, and the button
    /// starts its heartbeat effect.
    /// </summary>
    public void onSpeedUpHourBtnDown()
    {
        if ((m_openCurtainTimer != 0 || m_closeCurtainTimer != 0))
        {
            return;
        }

        // do act.
        if (m_player.doCurrentAction() == true)
        {

        }
        else if (m_world.system.pause == true ||
            m_world.system.speedUpLock == true)
        {
            return;
        }

        m_onSpeedUpHourDown = true;
        m_world.system.rate_gameTime = m_world.system.gameTimeMaxSpeedUp;
        if (m_player.actController.currentAct != null)
        {
            if (m_player.actController.currentAct.data.ClassId == 1010)
            {
                m_world.system.rate_gameTime *= 2;
            }
        }

        gameUI.uiSpeedUpHourBtn.GetComponent<UI_Heartbeat>().start();
    }

    /// <summary>
    /// The heartbeat stops on every release. The rate returns to 1 unless paused, speed-up locked
    /// or fading; in those cases the held flag also stays set.
    /// </summary>
    public void onSpeedUpHourBtnUp()
    {
        gameUI.uiSpeedUpHourBtn.GetComponent<UI_Heartbeat>().stop();

        if (m_world.system.pause == true ||
            m_world.system.speedUpLock == true)
        {
            return;
        }
        if ((m_openCurtainTimer != 0 || m_closeCurtainTimer != 0))
        {
            return;
        }

        m_onSpeedUpHourDown = false;
        m_world.system.rate_gameTime = 1;
    }

    /// <summary>
    /// Same rules as the hour button, using gameTimeMinSpeedUp and doubling it for ClassId 1000.
    /// </summary>
    public void onSpeedUpMinuteBtnDown()
    {
        if ((m_openCurtainTimer != 0 || m_closeCurtainTimer != 0))
        {
            return;
        }

        // do act.
        if (m_player.doCurrentAction() == true)
        {

        }
        else if (m_world.system.pause == true ||
            m_world.system.speedUpLock == true)
        {
            return;
        }

        m_onSpeedUpMinuteDown = true;
        m_world.system.rate_gameTime = m_world.system.gameTimeMinSpeedUp;

        if (m_player.actController.currentAct != null)
        {
            if (m_player.actController.currentAct.data.ClassId == 1000)
            {
                m_world.system.rate_gameTime *= 2;
            }
        }


        gameUI.uiSpeedUpMinuteBtn.GetComponent<UI_Heartbeat>().start();
    }

    /// <summary>
    /// Same release rules as the hour button, applied to the minute button's flag and heartbeat.
    /// </summary>
    public void onSpeedUpMinuteBtnUp()
    {
        gameUI.uiSpeedUpMinuteBtn.GetComponent<UI_Heartbeat>().stop();

        if (m_world.system.pause == true ||
            m_world.system.speedUpLock == true)
        {
            return;
        }
        if ((m_openCurtainTimer != 0 || m_closeCurtainTimer != 0))
        {
            return;
        }

        m_onSpeedUpMinuteDown = false;
        m_world.system.rate_gameTime = 1;
    }

    /// <summary>
    /// Toggles the game settings panel according to its opened flag.
    /// </summary>
    public void onGameSettingBtnClicked()
    {
        if (m_mainGame.gameSetting.opened == true)
        {
            m_mainGame.gameSetting.close();
        }
        else
        {
            m_mainGame.gameSetting.open();
        }
    }

    private void _onBuffButtonDown(Buff buff, Button btn)
    {

        if (m_uiCurrentBuffBtn != null)
        {
            return;
        }

        _showTips(new string[] { buff.buffData.name, buff.buffData.desc});
        m_uiCurrentBuffBtn = btn.gameObject;
    }

    /// <summary>
    /// Only the button that opened the current buff tip can close it, so releasing a different
    /// button leaves the tip open.
    /// </summary>
    private void _onBuffButtonUp(GameObject go)
    {
        if (m_uiCurrentBuffBtn == go)
        {
            m_uiCurrentBuffBtn = null;
            _closeTips();
        }
    }

    /// <summary>
    /// The skill tip shows '无' for level 0, otherwise a star and the level, plus completion as a
    /// truncated percentage. For example, 30 of 120 experience shows 25%.
    /// </summary>
    private void _onSkillButtonDown(Skill sk)
    {
        string lv = sk.level == 0 ? "无" : "★" + sk.level.ToString();
        _showTips(new string[] { sk.skillName, "<color=green>当前级别:" + lv + "   完成度:" + ((int)((float)sk.currentExp / sk.nextMaxExp * 100)).ToString() + "%</color>\n" + sk.subData.desc});
    }

    private void _onSkillButtonUp()
    {
        _closeTips();
    }

    /// <summary>
    /// Toggles the skill panel while its button is On. Closing also closes any tip; opening
    /// refreshes the panel with the skill press and release handlers.
    /// </summary>
    private void _onShowSkillUIBtnClicked()
    {
        if (gameUI.uiSkillBtn.GetComponent<UI_ImageState>().state == UI_ImageState.State.Off)
        {
            return;
        }

        if (gameUI.uiSkill.isActiveAndEnabled)
        {
            _closeTips();
            gameUI.uiSkill.gameObject.SetActive(false);
            return;
        }

        gameUI.uiSkill.gameObject.SetActive(true);
        gameUI.uiSkill.onUIUpdate(_onSkillButtonDown, _onSkillButtonUp);
    }

    /// <summary>
    /// Toggles the map while its button is On, choosing by whether the map component is active and
    /// enabled.
    /// </summary>
    private void _onShowMapUIBtnClicked()
    {
        if (gameUI.uiMapBtn.GetComponent<UI_ImageState>().state == UI_ImageState.State.Off)
        {
            return;
        }

        if (gameUI.uiMap.isActiveAndEnabled == false)
        {
            gameUI.uiMap.open();
        }
        else
        {
            gameUI.uiMap.close();
        }
    }

    /// <summary>
    /// Toggles the crafting formula viewer while its button is On, choosing by whether its main
    /// frame is active.
    /// </summary>
    private void _onShowMakeUIBtnClicked()
    {
        if (gameUI.uiMakeBtn.GetComponent<UI_ImageState>().state == UI_ImageState.State.Off)
        {
            return;
        }

        if (GameItemFormulaViewer.instance.uiMainFrame.activeSelf == false)
        {
            GameItemFormulaViewer.instance.open();
        }
        else
        {
            GameItemFormulaViewer.instance.close();
        }
    }


    private void _onUITipsBtnUp()
    {
        _closeTips();
    }

    /// <summary>
    /// Shows a fixed single-line description with no title styling, since _showTips styles a title
    /// only when there are two or more lines.
    /// </summary>
    private void _onHPBtnDown()
    {
        _showTips(new string[] { "生存指标,如果降低到0则会死亡,睡眠,食物,清洁,温度,都会对生存指标进行影响" });
    }

    private void _onSPBtnDown()
    {
        _showTips(new string[] { "精神指标,越低则精神状况和幸福感受就越低,娱乐,心情,等其他,都会对精神指标进行影响" });
    }

    /// <summary>
    /// Each attribute press opens the chart tip for the matching StatType, with a fixed title and
    /// description.
    /// </summary>
    private void _onConstitutionBtnDown() 
    {
        _showStatTips("体质值", "身体素质,运动技能,一切对于运动能力的总体衡量标准\n\n<color=red>相同的体质值在不同的年龄下的评定星级是不同的</color>", StatType.Constitution);
    }

    private void _onWisdomBtnDown()  
    {
        _showStatTips("智慧值", "运算能力,谋略能力等,一切对于脑力行为的总体衡量标准\n\n<color=red>相同的智慧值在不同的年龄下的评定星级是不同的</color>", StatType.Wisdom);
    }

    private void _onCharismaBtnDown() 
    {
        _showStatTips("魅力值", "外貌,交流能力,一切对于社交行为的总体衡量标准\n\n<color=red>相同的魅力值在不同的年龄下的评定星级是不同的</color>", StatType.Charisma);
    }

    /// <summary>
    /// Builds a seven-line tip: the need's title, an empty spacer, the current state, a flavour
    /// text, effect lines, the base cost grade and the extra modifier. The grade selects the case,
    /// and each case reads coefficient index 1 to 5 in case order. A negative value adds a red
    /// reduction line with its magnitude, a positive one a green boost line, and zero adds nothing.
    /// Only the first case adds the fixed warning line.
    /// </summary>
    private void _onHungerBtnDown()
    {
        string State = string.Empty;
        string Desc = string.Empty;
        string EffText = string.Empty;
        string haloText = "饱食基础消耗为: ";
        string HaloAttrAdd = "额外修正效果";
        AttributeValueArray SatietyEffect = m_player.getAttribute("饱食效率系数") as AttributeValueArray;

        switch ((HungerLevel)m_player.info.Hunger.grade)
        {
            case HungerLevel.VeryHungry:
                State = "非常饥饿";
                Desc = "极度的饥饿把胃变成了怪兽,发出咕咕的嚎叫,仿佛要在绝望中将你吞噬";
                EffText = "\n<color=red>缺乏食物会使你的生命状态变差,直至死亡</color>";
                var HungerEffectVal1 = SatietyEffect.getValue(1).value;
                if (HungerEffectVal1 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)HungerEffectVal1) + "%</color>";
                }
                else if (HungerEffectVal1 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + HungerEffectVal1 + "%</color>";
                }
                break;
            case HungerLevel.Hungry:
                State = "饥饿";
                Desc = "你的胃感到有些空虚,是不是该找些东西来填补一下";
                var HungerEffectVal2 = SatietyEffect.getValue(2).value;
                if (HungerEffectVal2 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)HungerEffectVal2) + "%</color>";
                }
                else if (HungerEffectVal2 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + HungerEffectVal2 + "%</color>";
                }
                break;
            case HungerLevel.Normal:
                State = "正常";
                Desc = "你的胃也有淡定的时候,心无旁骛,比如说现在…";
                var HungerEffectVal3 = SatietyEffect.getValue(3).value;
                if (HungerEffectVal3 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)HungerEffectVal3) + "%</color>";
                }
                else if (HungerEffectVal3 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + HungerEffectVal3 + "%</color>";
                }

                break;
            case HungerLevel.Health:  //饱
                State = "饱";
                Desc = "啊呜,你的胃因为食物的到来而感到充实和满足";
                var HungerEffectVal4 = SatietyEffect.getValue(4).value;
                if (HungerEffectVal4 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)HungerEffectVal4) + "%</color>";
                }
                else if (HungerEffectVal4 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + HungerEffectVal4 + "%</color>";
                }
                break;
            case HungerLevel.VeryHealth: //非常饱
                State = "非常饱";
                Desc = "用大量食物犒劳了你的胃之后,嗯哼,是该拍拍肚子想些别的了";
                var HungerEffectVal5 = SatietyEffect.getValue(5).value;
                if (HungerEffectVal5 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)HungerEffectVal5) + "%</color>";
                }
                else if (HungerEffectVal5 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + HungerEffectVal5 + "%</color>";
                }
                break;
        }

        // Extra modifiers appear as one '+' or '-' per started 0.5 step. For example, 1.2 gives
        // '+++' after passing 1.2, 0.7 and 0.2, and -0.5 gives one '-'. Exactly 0 replaces the
        // label with the no-modifier text.
        haloText += m_player.info.HungerCost.grade.ToString() + " 档" + "\n(1档最小,9档最大)";
        var SatietyExCost = m_player.info.HungerExCost.value;
        if (SatietyExCost > 0)
        { for (; SatietyExCost > 0; SatietyExCost -= 0.5) { HaloAttrAdd += "+"; } }
        else if (SatietyExCost < 0)
        { for (; SatietyExCost < 0; SatietyExCost += 0.5) { HaloAttrAdd += "-"; } }
        else { HaloAttrAdd = "目前无任何其他修正效果"; }

        _showTips(new string[] { m_player.info.Hunger.titleName, string.Empty,
                                "当前状态:"+State,
                                Desc,
                                EffText,
                                haloText,
                                HaloAttrAdd
        }, 0);
    }

    /// <summary>
    /// Same layout and rules as _onHungerBtnDown, using the sleep attributes. The case order again
    /// maps to coefficient indices 1 to 5, and only the first case adds the warning line.
    /// </summary>
    private void _onSleepBtnDown()
    {
        string State = string.Empty;
        string Desc = string.Empty;
        string EffText = string.Empty;
        string haloText = "睡眠基础消耗为: ";
        string HaloAttrAdd = "额外修正效果";
        AttributeValueArray hungerEffect = m_player.getAttribute("睡眠效率系数") as AttributeValueArray;

        switch ((SleepLevel)m_player.info.Sleep.grade)
        {
            case SleepLevel.Happy:
                State = "非常瞌睡";
                Desc = "累得麻木了,像行尸走肉,就算是睁着眼,大概也能够睡得着";
                EffText = "\n<color=red>缺乏睡眠会使你的生命状态变差,直至死亡</color>";
                var SleepEffectVal1 = hungerEffect.getValue(1).value;
                if (SleepEffectVal1 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)SleepEffectVal1) + "%</color>";
                }
                else if (SleepEffectVal1 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + SleepEffectVal1 + "%</color>";
                }
                break;
            case SleepLevel.Excitement:
                State = "瞌睡";
                Desc = "你有些疲惫,但未必能无忧无虑地蒙头大睡,如果可以再撑一会儿,你会选择醒着吗";
                var SleepEffectVal2 = hungerEffect.getValue(2).value;
                if (SleepEffectVal2 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)SleepEffectVal2) + "%</color>";
                }
                else if (SleepEffectVal2 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + SleepEffectVal2 + "%</color>";
                }
                break;
            case SleepLevel.Health:
                State = "正常";
                Desc = "不累也不困,似乎还有大把的事情可干";
                var SleepEffectVal3 = hungerEffect.getValue(3).value;
                if (SleepEffectVal3 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)SleepEffectVal3) + "%</color>";
                }
                else if (SleepEffectVal3 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + SleepEffectVal3 + "%</color>";
                }
                break;
            case SleepLevel.Normal:
                State = "良好";
                Desc = "休息得还不错,该是开始精神抖擞地干点什么了";
                var SleepEffectVal4 = hungerEffect.getValue(4).value;
                if (SleepEffectVal4 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)SleepEffectVal4) + "%</color>";
                }
                else if (SleepEffectVal4 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + SleepEffectVal4 + "%</color>";
                }
                break;
            case SleepLevel.Weak:
                State = "精力十足";
                Desc = "得到了深度的放松和休息,整个人充满了活力,觉得一切皆有可能";
                var SleepEffectVal5 = hungerEffect.getValue(5).value;
                if (SleepEffectVal5 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)SleepEffectVal5) + "%</color>";
                }
                else if (SleepEffectVal5 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + SleepEffectVal5 + "%</color>";
                }
                break;
        }

        // Sleep modifiers use the same 0.5-step markers as hunger.
        haloText += m_player.info.SleepCost.grade.ToString() + " 档" + "\n(1档最小,9档最大)";
        var SleepExCost = m_player.info.SleepExCost.value;
        if (SleepExCost > 0)
        { for (; SleepExCost > 0; SleepExCost -= 0.5) { HaloAttrAdd += "+"; } }
        else if (SleepExCost < 0)
        { for (; SleepExCost < 0; SleepExCost += 0.5) { HaloAttrAdd += "-"; } }
        else { HaloAttrAdd = "目前无任何其他修正效果"; }
        _showTips(new string[] { m_player.info.Sleep.titleName, string.Empty,
                                "当前状态:"+State,
                                Desc,
                                EffText,
                                haloText,
                                HaloAttrAdd
        }, 0);

    }

    /// <summary>
    /// Same layout and rules as _onHungerBtnDown, using the clean attributes and coefficient
    /// indices 1 to 5 in case order.
    /// </summary>
    private void _onCleanBtnDown()
    {
        string State = string.Empty;
        string Desc = string.Empty;
        string EffText = string.Empty;
        string haloText = "清洁基础消耗为: ";
        string HaloAttrAdd = "额外修正效果";
        AttributeValueArray cleaningEffect = m_player.getAttribute("清洁效率系数") as AttributeValueArray;

        switch ((CleanLevel)m_player.info.Clean.grade)
        {
            case CleanLevel.VeryUnclean:  //非常肮脏
                State = "非常肮脏";
                Desc = "身上的泥垢足够搓出大炮了,所到之处,都飘过一股让多数人不愉快的气息";
                EffText = "\n<color=red>清洁状况糟糕会使你的生命状态变差,直至死亡</color>";
                var CleanEffectVal = cleaningEffect.getValue(1).value;
                if (CleanEffectVal < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)CleanEffectVal) + "%</color>";
                }
                else if (CleanEffectVal > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + CleanEffectVal + "%</color>";
                }
                break;
            case CleanLevel.Unclean: //肮脏
                State = "肮脏";
                Desc = "淡淡的汗馊味道从你的背后冉冉升起,大概是在身体上酝酿了一段时间,带点酸咸";
                var CleanEffectVal1 = cleaningEffect.getValue(2).value;
                if (CleanEffectVal1 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)CleanEffectVal1) + "%</color>";
                }
                else if (CleanEffectVal1 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + CleanEffectVal1 + "%</color>";
                }
                break;
            case CleanLevel.Normal:
                State = "正常";
                Desc = "卫生状况不错,和别人握个手应该没问题";
                var CleanEffectVal2 = cleaningEffect.getValue(3).value;
                if (CleanEffectVal2 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)CleanEffectVal2) + "%</color>";
                }
                else if (CleanEffectVal2 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + CleanEffectVal2 + "%</color>";
                }
                break;
            case CleanLevel.Clean: //清洁
                State = "干净";
                Desc = "你把自己打理得很清新整洁,别人应该不会介意离你更近些";
                var CleanEffectVal3 = cleaningEffect.getValue(4).value;
                if (CleanEffectVal3 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)CleanEffectVal3) + "%</color>";
                }
                else if (CleanEffectVal3 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + CleanEffectVal3 + "%</color>";
                }
                break;
            case CleanLevel.VeryClean: //非常清洁
                State = "洁白如玉";
                Desc = "你现在就像新生婴儿一样干净,你的秘诀是什么";
                var CleanEffectVal4 = cleaningEffect.getValue(5).value;
                if (CleanEffectVal4 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)CleanEffectVal4) + "%</color>";
                }
                else if (CleanEffectVal4 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + CleanEffectVal4 + "%</color>";
                }
                break;
        }

        // Clean modifiers use 0.1 steps, so the same value yields more markers. For example, 0.25
        // gives three '+' after passing 0.25, 0.15 and 0.05.
        haloText += m_player.info.CleanCost.grade.ToString() + " 档" + "\n(1档最小,9档最大)";
        var CleanExCost = m_player.info.CleanExCost.value;
        if (CleanExCost > 0)
        { for (; CleanExCost > 0; CleanExCost -= 0.1f) { HaloAttrAdd += "+"; } }
        else if (CleanExCost < 0)
        { for (; CleanExCost < 0; CleanExCost += 0.1f) { HaloAttrAdd += "-"; } }
        else { HaloAttrAdd = "目前无任何其他修正效果"; }

        _showTips(new string[] { m_player.info.Clean.titleName, string.Empty,
                                "当前状态:"+State,
                                Desc,
                                EffText,
                                haloText,
                                 HaloAttrAdd
        }, 0);
    }

    /// <summary>
    /// Same layout and rules as _onHungerBtnDown, using the amusement attributes and coefficient
    /// indices 1 to 5 in case order.
    /// </summary>
    private void _onAmusementBtnDown()
    {
        string State = string.Empty;
        string Desc = string.Empty;
        string EffText = string.Empty;
        string haloText = "娱乐基础消耗为: ";
        string HaloAttrAdd = "额外修正效果";
        AttributeValueArray RecreationEffect = m_player.getAttribute("娱乐效率系数") as AttributeValueArray;

        switch ((AmusementLevel)m_player.info.Amusement.grade)
        {
            case AmusementLevel.VeryBoring:  //非常无聊
                State = "非常无聊";
                Desc = "有人说,娱乐也是一件正事,就算再忙,没有娱乐的生活只会越忙越傻,你信吗";
                EffText = "\n<color=red>缺乏娱乐会使你的精神状态变差</color>";
                var AmusementEffectVal = RecreationEffect.getValue(1).value;
                if (AmusementEffectVal < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)AmusementEffectVal) + "%</color>";
                }
                else if (AmusementEffectVal > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + AmusementEffectVal + "%</color>";
                }
                break;
            case AmusementLevel.Boring: //无聊
                State = "无聊";
                Desc = "生活多美好,就是缺了一点啥,请回忆一下,你大概有多久没娱乐过了";
                var AmusementEffectVal1 = RecreationEffect.getValue(2).value;
                if (AmusementEffectVal1 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)AmusementEffectVal1) + "%</color>";
                }
                else if (AmusementEffectVal1 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + AmusementEffectVal1 + "%</color>";
                }
                break;
            case AmusementLevel.Normal:
                State = "正常";
                Desc = "此刻,需要的娱乐并不多,当选择权在自己手里时,没有压力";
                var AmusementEffectVal2 = RecreationEffect.getValue(3).value;
                if (AmusementEffectVal2 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)AmusementEffectVal2) + "%</color>";
                }
                else if (AmusementEffectVal2 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + AmusementEffectVal2 + "%</color>";
                }
                break;
            case AmusementLevel.Content: //尽兴
                State = "尽兴";
                Desc = "至少已经尽兴地娱乐过了,你对得起自己";
                var AmusementEffectVal3 = RecreationEffect.getValue(4).value;
                if (AmusementEffectVal3 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)AmusementEffectVal3) + "%</color>";
                }
                else if (AmusementEffectVal3 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + AmusementEffectVal3 + "%</color>";
                }
                break;
            case AmusementLevel.VeryContent: //非常尽兴
                State = "非常尽兴";
                Desc = "在会玩的人眼里,任何行为都可能是一种娱乐";
                var AmusementEffectVal4 = RecreationEffect.getValue(5).value;
                if (AmusementEffectVal4 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)AmusementEffectVal4) + "%</color>";
                }
                else if (AmusementEffectVal4 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + AmusementEffectVal4 + "%</color>";
                }
                break;
        }

        // Amusement modifiers use the 0.5-step markers.
        haloText += m_player.info.AmusementCost.grade.ToString() + " 档" + "\n(1档最小,9档最大)";
        var AmusementExCost = m_player.info.AmusementExCost.value;
        if (AmusementExCost > 0)
        { for (; AmusementExCost > 0; AmusementExCost -= 0.5) { HaloAttrAdd += "+"; } }
        else if (AmusementExCost < 0)
        { for (; AmusementExCost < 0; AmusementExCost += 0.5) { HaloAttrAdd += "-"; } }
        else { HaloAttrAdd = "目前无任何其他修正效果"; }

        _showTips(new string[] { m_player.info.Amusement.titleName, string.Empty,
                                "当前状态:"+State,
                                Desc,
                                EffText,
                                haloText,
                                 HaloAttrAdd
        }, 0);
    }

    /// <summary>
    /// Same layout and rules as _onHungerBtnDown, using the feeling attributes and coefficient
    /// indices 1 to 5 in case order.
    /// </summary>
    private void _onFeelingBtnDown()
    {
        string State = string.Empty;
        string Desc = string.Empty;
        string EffText = string.Empty;
        string haloText = "心情基础调整能力为: ";
        string HaloAttrAdd = "额外修正效果";
        AttributeValueArray moodEffect = m_player.getAttribute("心情效率系数") as AttributeValueArray;

        switch ((FeelingLevel)m_player.info.Feeling.grade)
        {
            case FeelingLevel.VeryFeeling:
                State = "心情糟糕";
                Desc = "消极的情绪控制了你的大脑,并给它灌了许多毒鸡汤,现在它有点绝望";
                EffText = "\n<color=red>心情糟糕会使你的精神状态变差</color>";
                var FeelingEffectVal = moodEffect.getValue(1).value;
                if (FeelingEffectVal < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)FeelingEffectVal) + "%</color>";
                }
                else if (FeelingEffectVal > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + FeelingEffectVal + "%</color>";
                }
                break;
            case FeelingLevel.Feeling:
                State = "心情低落";
                Desc = "有些事情就像苍蝇一样,盘旋在你的脑门上拉屎,虽然很小,但足够让你心烦";
                var FeelingEffectVal1 = moodEffect.getValue(2).value;
                if (FeelingEffectVal1 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)FeelingEffectVal1) + "%</color>";
                }
                else if (FeelingEffectVal1 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + FeelingEffectVal1 + "%</color>";
                }
                break;
            case FeelingLevel.Normal:
                State = "正常";
                Desc = "心情平静,没有起伏和波澜,也算不上壮阔";
                var FeelingEffectVal2 = moodEffect.getValue(3).value;
                if (FeelingEffectVal2 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)FeelingEffectVal2) + "%</color>";
                }
                else if (FeelingEffectVal2 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + FeelingEffectVal2 + "%</color>";
                }
                break;
            case FeelingLevel.Lucky:
                State = "开心";
                Desc = "你为什么在偷笑,别藏着掖着,快说是什么好事";
                var FeelingEffectVal3 = moodEffect.getValue(4).value;
                if (FeelingEffectVal3 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)FeelingEffectVal3) + "%</color>";
                }
                else if (FeelingEffectVal3 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + FeelingEffectVal3 + "%</color>";
                }
                break;
            case FeelingLevel.VeryLucky:
                State = "非常开心";
                Desc = "全身散发出阳光的味道,人在开心的时候...也就更容易觉得幸福";
                var FeelingEffectVal4 = moodEffect.getValue(5).value;
                if (FeelingEffectVal4 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)FeelingEffectVal4) + "%</color>";
                }
                else if (FeelingEffectVal4 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + FeelingEffectVal4 + "%</color>";
                }
                break;
        }

        // Feeling describes its grade range from weakest to strongest rather than smallest to
        // largest, and uses 0.1-step markers like clean.
        haloText += m_player.info.FeelingCost.grade.ToString() + " 档" + "\n(1档最弱,9档最强)";
        var MoodExCost = m_player.info.FeelingExCost.value;
        if (MoodExCost > 0)
        { for (; MoodExCost > 0; MoodExCost -= 0.1f) { HaloAttrAdd += "+"; } }
        else if (MoodExCost < 0)
        { for (; MoodExCost < 0; MoodExCost += 0.1f) { HaloAttrAdd += "-"; } }
        else { HaloAttrAdd = "目前无任何其他修正效果"; }

        _showTips(new string[] { m_player.info.Feeling.titleName, string.Empty,
                                "当前状态:"+State,
                                Desc,
                                EffText,
                                haloText,
                                 HaloAttrAdd
        }, 0);
    }

    /// <summary>
    /// Same layout and rules as _onHungerBtnDown, using the sexuality attributes and coefficient
    /// indices 1 to 5 in case order.
    /// </summary>
    private void _onSexBtnDown()
    {
        string State = string.Empty;
        string Desc = string.Empty;
        string EffText = string.Empty;
        string haloText = "嘿嘿基础消耗为: ";
        string HaloAttrAdd = "额外修正效果";
        AttributeValueArray HuiHuiEffect = m_player.getAttribute("嘿嘿效率系数") as AttributeValueArray;

        switch ((LibidoLevel)m_player.info.Sexuality.grade)
        {
            case LibidoLevel.VeryLibido:
                State = "渴望嘿嘿";
                Desc = "饱受欲望的折磨,你还怎么做个幸福的人,不如神秘地处理一下吧";
                EffText = "\n<color=red>嘿嘿得不到解决会使你的精神状态变差</color>";
                var LibidoEffectVal = HuiHuiEffect.getValue(1).value;
                if (LibidoEffectVal < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)LibidoEffectVal) + "%</color>";
                }
                else if (LibidoEffectVal > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + LibidoEffectVal + "%</color>";
                }
                break;
            case LibidoLevel.Libido:
                State = "想要嘿嘿";
                Desc = "嘿嘿的渴望若隐若现,容易让你胡思乱想";
                var LibidoEffectVal1 = HuiHuiEffect.getValue(2).value;
                if (LibidoEffectVal1 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)LibidoEffectVal1) + "%</color>";
                }
                else if (LibidoEffectVal1 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + LibidoEffectVal1 + "%</color>";
                }
                break;
            case LibidoLevel.Normal:
                State = "可以嘿嘿";
                Desc = "身体并不饥渴,但如果有一点撩拨,大概也不会拒绝";
                var LibidoEffectVal2 = HuiHuiEffect.getValue(3).value;
                if (LibidoEffectVal2 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)LibidoEffectVal2) + "%</color>";
                }
                else if (LibidoEffectVal2 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + LibidoEffectVal2 + "%</color>";
                }
                break;
            case LibidoLevel.Impatience:
                State = "无需嘿嘿";
                Desc = "对嘿嘿的无欲无求...大概也是种境界";
                var LibidoEffectVal3 = HuiHuiEffect.getValue(4).value;
                if (LibidoEffectVal3 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)LibidoEffectVal3) + "%</color>";
                }
                else if (LibidoEffectVal3 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + LibidoEffectVal3 + "%</color>";
                }
                break;
            case LibidoLevel.VeryImpatience:
                State = "超越嘿嘿";
                Desc = "你已经嗨过了,有种在云端翱翔的感觉,即使生活里没有嘿嘿,依然够你回味";
                var LibidoEffectVal4 = HuiHuiEffect.getValue(5).value;
                if (LibidoEffectVal4 < 0)
                {
                    EffText += "\n<color=red>行为效率降低" + Mathf.Abs((float)LibidoEffectVal4) + "%</color>";
                }
                else if (LibidoEffectVal4 > 0)
                {
                    EffText += "\n<color=green>行为效率提升" + LibidoEffectVal4 + "%</color>";
                }
                break;
        }

        // Sexuality modifiers use the 0.5-step markers.
        haloText += m_player.info.SexualityCost.grade.ToString() + " 档" + "\n(1档最小,9档最大)";
        var SexualityExCost = m_player.info.SexualityExCost.value;
        if (SexualityExCost > 0)
        { for (; SexualityExCost > 0; SexualityExCost -= 0.5) { HaloAttrAdd += "+"; } }
        else if (SexualityExCost < 0)
        { for (; SexualityExCost < 0; SexualityExCost += 0.5) { HaloAttrAdd += "-"; } }
        else { HaloAttrAdd = "目前无任何其他修正效果"; }

        _showTips(new string[] { m_player.info.Sexuality.titleName, string.Empty,
                                "当前状态:"+State,
                                Desc,
                                EffText,
                                haloText,
                                 HaloAttrAdd
        }, 0);

    }

    /// <summary>
    /// Switches to the GameStartupStage and writes a log line.
    /// </summary>
    public void onSaveButtonClicked()
    {
        m_mainGame.changeStage("GameStartupStage");
        Debug.Log("Save GameData Ok.");
    }

    /// <summary>
    /// Splits the submitted text on spaces, drops empty tokens and dispatches on the first token.
    /// The field is cleared at the end of every path; blank input only clears it. Numeric arguments
    /// are converted within each case that needs them.
    /// </summary>
    public void onCommand(string text) 
    {
        string[] arr = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (arr == null || arr.Length == 0)
        {
            gameUI.uiCommand.text = string.Empty;
            return;
        }

        switch (arr[0])
        {
            // Forms: 'buff clear', 'buff -c <class>' and 'buff <id> [count]'. An id starting with
            // '-' removes instead of adding, as handled by _addBuff.
            case "buff":
                {
                    if (arr.Length > 1)
                    {
                        if (arr[1] == "clear")
                        {
                            m_player.buffController.clear();
                        }
                        else if (arr[1] == "-c" && arr.Length >= 3)
                        {
                            _removeBuffClass(Convert.ToInt32(arr[2]));
                        }
                        else
                        {
                            int count = arr.Length >= 3 ? Convert.ToInt32(arr[2]) : 1;
                            _addBuff(arr[1], count);
                        }
                    }
                }
                break;
            // Pushes the named event into the event manager with true as its second argument.
            case "event":
                {
                    if (arr.Length > 1)
                    {
                        m_world.eventManager.pushEvent(arr[1], true);
                    }
                }
                break;
            // 'say <text>' makes the player speak and 'say <npcId> <text>' makes that NPC speak if
            // found, both with 9999 as the second argument. Only the single token after the id is
            // spoken.
            case "say":
                {
                    if (arr.Length > 1)
                    {
                        if (arr.Length == 2)
                        {
                            string txt = arr[1];
                            m_player.say(txt, 9999);
                        }
                        else if (arr.Length == 3)
                        {
                            string txt = arr[2];
                            int id = Convert.ToInt32(arr[1]);
                            
                            Npc npc = m_world.characterManager.findNpc(id);
                            if(npc != null)
                            {
                                npc.say(txt, 9999);
                            }
                           
                        }
                    }
                }
                break;
            // Rejoins every remaining token with single spaces and shows it under a test title,
            // closing automatically after 2 seconds.
            case "tips":
                {
                    if (arr.Length > 1)
                    {
                        string txt = arr[1];
                        for (int i = 2; i < arr.Length; ++i)
                        {
                            txt += " " + arr[i];
                        }
                        _showTips(new string[] { "测试TIPS", txt }, 2);
                    }
                }
                break;
            // 'think <text>' starts a thought with 0 as the second argument; bare 'think' ends it.
            case "think":
                {
                    if (arr.Length > 1)
                    {
                        m_player.think(arr[1], 0);
                    }
                    else
                    {
                        m_player.thinkEnd();
                    }
                }
                break;
            // Sets the game time rate to an integer; it stays until a speed-up release or action
            // end resets it to 1.
            case "speed":
                {
                    if (arr.Length > 1)
                    {
                        m_world.system.rate_gameTime = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            // The age, year, season, day, hour and minute cases each assign one integer argument
            // directly to the matching field.
            case "age":
                {
                    if (arr.Length > 1)
                    {
                        m_player.info.Age.value = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            case "year":
                {
                    if (arr.Length > 1)
                    {
                        m_world.gameTime.year = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            case "season":
                {
                    if (arr.Length > 1)
                    {
                        m_world.gameTime.season = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            case "day":
                {
                    if (arr.Length > 1)
                    {
                        m_world.gameTime.day = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            case "hour":
                {
                    if (arr.Length > 1)
                    {
                        m_world.gameTime.hour = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            case "minute":
                {
                    if (arr.Length > 1)
                    {
                        m_world.gameTime.minute = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            case "exit":
                {
                    m_mainGame.exit();
                }
                break;
            // 'scene all' unlocks every scene, and 'scene <id>' moves on the map with false as the
            // second argument.
            case "scene":
                {
                    if (arr.Length > 1)
                    {
                        if (arr.Length == 2 && arr[1] == "all")
                        {
                            m_player.addAllScenes();
                        }
                        else
                        {
                            int id = Convert.ToInt32(arr[1]);
                            GameMap.instance.move(id, false);
                        }
                    }
                }
                break;
            // 'item <name|id> <n>' creates n items. 'item - <name>' destroys one, and 'item ~
            // <name>' discards the matching bag entry. 'item <name>' alone creates a random count
            // from -10 to 10, since Next's upper bound 11 is exclusive. Names resolve to ids
            // through ItemFactory; unknown names are used as given.
            case "item":
                {
                    if (arr.Length > 1)
                    {
                        int num;
                        if (arr.Length == 3 && int.TryParse(arr[2], out num))
                        {
                            string id = arr[1];
                            ItemData itm = ItemFactory.instance.getItemDataByName(id);
                            if (itm != null)
                            {
                                id = itm.id;
                            }

                            m_world.player.createItem(id, num);
                        }
                        else if (arr.Length == 3)
                        {
                            string uname = arr[2];
                            ItemData itm = ItemFactory.instance.getItemDataByName(uname);
                            if (itm != null)
                            {
                                uname = itm.id;
                            }
                            if (arr[1] == "-")
                            {
                                m_world.player.destroyItem(uname);
                            }
                            else if (arr[1] == "~")
                            {
                                ItemGoods itemGoods = m_world.player.goodsPack.findItemGoods(uname);
                                if (itemGoods != null)
                                {
                                    m_world.player.discardItem(itemGoods);
                                }
                            }
                        }
                        else
                        {
                            string uname = arr[1];
                            ItemData itm = ItemFactory.instance.getItemDataByName(uname);
                            if (itm != null)
                            {
                                uname = itm.id;
                            }

                            m_world.player.createItem(uname, Func.random.Next(-10, 11));
                        }
                    }
                }
                break;
            // Sets the money to an absolute amount rather than adding to it.
            case "money":
                {
                    if (arr.Length > 1)
                    {
                        m_player.money = Convert.ToInt32(arr[1]);
                    }
                }
                break;
            // 'make all' learns every formula, and 'make <id>' learns one.
            case "make":
                {
                    if (arr.Length > 1)
                    {
                        if (arr[1] == "all")
                        {
                            m_player.addAllItemFormula();
                        }
                        else
                        {
                            m_player.addItemFormula(arr[1]);
                        }
                    }
                }
                break;
            // 'obj clear' clears all objectives, and 'obj <id>' adds one.
            case "obj":
                {
                    if (arr.Length > 1)
                    {
                        if (arr[1] == "clear")
                        {
                            m_player.objectiveController.clear();
                        }
                        else
                        {
                            m_player.objectiveController.addObjective(arr[1]);
                        }
                    }
                }
                break;
            // 'feature <tag>' adds to the first bag item, and 'feature <n> <tag>' uses the 1-based
            // item n. If the first argument is not an index that fits, 'feature <tag> <value>'
            // applies to the first item instead. 'feature <n> <tag> <value>' combines both forms.
            case "feature":
            {
                if (arr.Length > 1)
                {
                    if (arr.Length == 2)
                    {
                        if (m_player.goodsPack.itemList.Count > 0)
                        {
                            m_player.goodsPack.itemList[0].addFeature(arr[1]);
                        }
                    }
                    else if (arr.Length == 3)
                    {
                        int idx;
                        int val;
                        if (int.TryParse(arr[1], out idx) && m_player.goodsPack.itemList.Count > idx - 1)
                        {
                            m_player.goodsPack.itemList[idx - 1].addFeature(arr[2]);
                        }
                        else if (int.TryParse(arr[2], out val) && m_player.goodsPack.itemList.Count > 0)
                        {
                            m_player.goodsPack.itemList[0].addFeature(arr[1], val);
                        }
                    }
                    else if (arr.Length == 4)
                    {
                        int idx;
                        int val;
                        if (int.TryParse(arr[1], out idx)
                            && m_player.goodsPack.itemList.Count > idx - 1
                            && int.TryParse(arr[3], out val))
                        {
                            m_player.goodsPack.itemList[idx - 1].addFeature(arr[2], val);
                        }
                    }
                }
            }
                break;
            // Ends the game with the given cause text, or with the default cause when none is
            // given.
            case "died":
                {
                    string deathText = "非命";
                    if (arr.Length >= 2)
                    {
                        deathText = arr[1];
                    }
                    m_mainGame.endGameDead(deathText);
                }
                break;
            // Any other first token is looked up as a named logic object. An AttributeValueArray
            // takes 'name index value', an AttributeLevel gains experience with 'name exp', and an
            // AttributeObject is set with 'name value'. Unknown names are ignored.
            default:
                {
                    if (arr.Length > 1)
                    {
                        string name = arr[0];

                        Dictionary<string, GameLogic.ILogicObject> dist = GameLogic.LogicManager.instance.logicObjectDist;
                        if (dist.ContainsKey(name))
                        {
                            GameLogic.ILogicObject o = dist[name];
                            if (o is AttributeValueArray)
                            {
                                if (arr.Length == 3)
                                {
                                    (o as AttributeValueArray).setValue(int.Parse(arr[1]), int.Parse(arr[2]));
                                }
                            }
                            else if (o is AttributeLevel)
                            {
                                (o as AttributeLevel).addExp(int.Parse(arr[1]));
                            }
                            else if (o is AttributeObject)
                            {
                                (o as AttributeObject).value = double.Parse(arr[1]);
                            }
                        }
                    }
                }
                break;
        }

        gameUI.uiCommand.text = string.Empty;
    }

    /// <summary>
    /// A leading '-' means removal: every '-' in the id is stripped. The count passed on is the
    /// given one when above 1 or negative, else 1, so '-x 0' removes with count 1. Other ids are
    /// added with the given count.
    /// </summary>
    private void _addBuff(string buffId, int count)
    {
        if (buffId != string.Empty && buffId[0] == '-')
        {
            m_player.removeBuff(buffId.Replace("-", string.Empty), 999999, count > 1 || count < 0 ? count : 1);
        }
        else
        {
            m_player.addBuff(buffId, count);
        }
    }

    /// <summary>
    /// Removes the player's buffs of the given class id, passing 999999 as the second argument, as
    /// the single-buff removal does.
    /// </summary>
    private void _removeBuffClass(int classId)
    {
        m_player.removeBuffsWithClass(classId, 999999);
    }

    /// <summary>
    /// Refreshes age, season label and clock every frame. The season index becomes a bit (1
    /// &lt;&lt; season) compared with GameSeason values, and the label is an English or Chinese
    /// short form depending on the language setting.
    /// </summary>
    private void _updateCharacterAttributeUI()
    {
        gameUI.uiAge.text = m_player.info.Age.valueString + "岁";

        switch (1 << m_world.gameTime.season)
        {
            case (int)GameSeason.Spring: gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Spr":"春"; break;
            case (int)GameSeason.Summer: gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Sum":"夏"; break;
            case (int)GameSeason.Autumn: gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Aut":"秋"; break;
            case (int)GameSeason.Winter: gameUI.uiSeason.text = MainGame.instance.language == MainGame.Language.English ? "Win":"冬"; break;
        }


        // Hour and minute are zero-padded, so 7 and 5 show as 07:05. The day/night widget then
        // receives the hour.
        string hour;
        if (m_world.gameTime.hour < 10)
        {
            hour = "0" + m_world.gameTime.hour;
        }
        else
        {
            hour = m_world.gameTime.hour.ToString();
        }

        string min;
        if (m_world.gameTime.minute < 10)
        {
            min = "0" + m_world.gameTime.minute;
        }
        else
        {
            min = m_world.gameTime.minute.ToString();
        }

        gameUI.uiTime.text = hour + ":" + min;
        gameUI.uiDayNight.hour = m_world.gameTime.hour;

    }
}
