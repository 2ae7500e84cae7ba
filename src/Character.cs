/*
 * Drives a character on the scene map by combining a PathMovementController for routing over Map
 * nodes, a CharacterAnimator, an optional AudioPlayer, speech and think bubbles, and a GoodsPack
 * inventory, with many overridable hooks for subclasses. Per-frame work goes through update, which
 * handles movement, UI facing, the speech timer and audio falloff. Game-clock work goes through
 * onGameTimeUpdate, which advances the pack and the action controller. Movement callbacks
 * registered in Awake switch animation and sound, then either run a one-shot callback stored by
 * moveTo or enter the booked Goods place. Resets and scene changes share _resetInfo, and state is
 * saved and loaded in matching binary and XML orders.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Xml.Schema;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

/// <summary>
/// The controller is required because Awake fetches it and registers the flip, start, stop and
/// vertical-movement callbacks on it without a null check.
/// </summary>
[RequireComponent(typeof(PathMovementController))]
public class Character : Part, ICharacterUseable, ILogicObject, IGoodsPackOwner
{
    /// <summary>
    /// One-shot callback passed to moveTo; its parameter has a default, so it is invoked with no
    /// argument.
    /// </summary>
    public delegate void moveEvent(object obj=null);
    public delegate void onMoveStopDelegate();
    public delegate void onMoveStartDelegate();
    public delegate void onActionUpdateDelegate(Part p);
    public delegate void onActionClassUpdatDelegatee(Part p, bool isAdd);
    public delegate void onActionClassResetDelegate();
    public delegate void onLeaveSceneDelegate(Character character,GameScene targetScene);

    public int cId = 0;
	/// <summary>
	/// faceId and faceAgeType are copied into the animator by update whenever they differ, so
	/// setting these fields changes the face on the next frame; setFace and setFaceAgeType write
	/// the animator directly instead.
	/// </summary>
	public int faceId = 0;
    public int faceAgeType = 0;
	/// <summary>
	/// Lifetime in seconds of an attribute-up marker; it also scales the fade, so alpha falls from
	/// 1 to 0 over this time.
	/// </summary>
	public float attributeUpUITime = 1f;
	/// <summary>
	/// Upward drift of the marker in local units per second.
	/// </summary>
	public float attributeUpSpeed = 40f;
	public RectTransform uiSpeakFrame;
	public RectTransform uiCanvas;
	public Text uiSpeakText;
	public RectTransform GetSomeTipsGroup;
	/// <summary>
	/// Update, think and thinkEnd use this without a null check, so it must be assigned.
	/// </summary>
	public Thinker thinker;
	/// <summary>
	/// Offset between the ground point on the map and the transform position: immediatelyMoveTo
	/// adds it, moveTo subtracts it to find the current ground point, and path points are built
	/// with it.
	/// </summary>
	public Vector2 posOffset;
    public GoodsPack goodsPack = new GoodsPack();
	public Dictionary<string,AttributeObject> attributeDict = new Dictionary<string, AttributeObject>();
	public ImmediatelyActData chageSceneTargetAct;
	/// <summary>
	/// The Goods the character is currently inside; leaveGoods and _tryEnterPlace read it.
	/// </summary>
	public Goods currentEnterGoods;

	protected CharacterAnimator m_animator;
    protected AudioPlayer m_audioPlayer;
	protected PathMovementController m_movement;

	/// <summary>
	/// Lines waiting to follow the current bubble; _updateSpeek shows them in order, say only
	/// overwrites the first entry, and a heavier interrupting line clears them all.
	/// </summary>
	private List<Word> m_wordList = new List<Word>();
	/// <summary>
	/// Scratch results of Map.getVerticalLineIntersection, reused across calls.
	/// </summary>
	private Vector2 m_lastOrigin;
	private Vector2 m_lastDest;
	/// <summary>
	/// Seconds left for the current speech bubble; a value above zero means a line is showing.
	/// </summary>
	private float m_speakTimer;

	/// <summary>
	/// Countdown timers for the three attribute-up markers, driven by _showUpUI and
	/// _updateAttributeUpUI; the positions below are their resting spots.
	/// </summary>
	protected float m_upUIConTimer;
	protected float m_upUIWisTimer;
	protected float m_upUICharmTimer;
	protected Vector3 m_upUIConPos;
	protected Vector3 m_upUIWisPos;
	protected Vector3 m_upUICharmPos;

	private Word m_currentWord;
	/// <summary>
	/// Depth taken from the starting z in Awake; init, resetLayer, _resetInfo and both save methods
	/// treat it as the character's home layer.
	/// </summary>
	private float m_layer;

	/// <summary>
	/// Set by waitAnim; cleared when a move starts and on reset.
	/// </summary>
	private AnimState m_waitAnim;

	/// <summary>
	/// Lines queued by addRandomWordQueue and spoken one per sayWordWithRandomWordQueue call.
	/// </summary>
	private Queue<string> m_randomWordQueue = new Queue<string>();

	[HideInInspector]
	public Dictionary<ActionOption, bool> actEnabledDict_Goods = new Dictionary<ActionOption, bool>();
	/// <summary>
	/// Rebuilt by getPackEnabledActList: each pack option that passes canAct maps to whether it is
	/// currently usable.
	/// </summary>
	[HideInInspector]
	public Dictionary<ActionOption, bool> actEnabledDict_Pack = new Dictionary<ActionOption, bool>();

	/// <summary>
	/// Place booked by this character; cancelBook removes the character from its bookList and
	/// clears it.
	/// </summary>
	protected Goods.UserPlace m_targetPlace;
	protected Canvas m_canvas;

	/// <summary>
	/// Stored by moveTo and run once when the move ends, or at once if the character is already
	/// there; idle and _resetInfo drop it.
	/// </summary>
	private moveEvent m_moveEndEvent;

	public Character()
	{
		m_type = Type.CHARACTER;
		partId = 1;
	}

	/// <summary>
	/// These events are private, so outside code can only add or remove handlers through the
	/// register and release pairs below.
	/// </summary>
	private event onMoveStopDelegate _onMoveStopEvent;
	private event onMoveStartDelegate _onMoveStartEvent;

	private event onActionUpdateDelegate _onActionUpdate;
	private event onActionClassUpdatDelegatee _onActionClassUpdate;
	private event onActionClassResetDelegate _onActionClassReset;
    private event onLeaveSceneDelegate _onLeaveSceneEvent;

	public Canvas canvas
	{
		get
		{
			return m_canvas;
		}
	}
	#region [ICharacterUseable Implementation]
	/// <summary>
	/// The display name comes from the GameObject name; the description is always empty and the
	/// icon is the animator's current face sprite.
	/// </summary>
	public string uName
	{
		get
		{
			return this.name;
		}
	}
	public string uDesc
	{
		get
		{
			return string.Empty;
		}
	}
	/// <summary>
	/// The base level is fixed at 0 and the setter discards its value.
	/// </summary>
	public virtual int uLevel
	{
		set{}
		get
		{
			return 0;
		}
	}
	public Sprite uIcon
	{
		get
		{
			return this.faceSprite;
		}
	}
	/// <summary>
	/// features and actOptions return a fresh empty list on each read, so adding to the result
	/// changes nothing held by the character.
	/// </summary>
	public virtual List<Feature> features
	{
		get
		{
			return new List<Feature>();
		}
	}
    public virtual List<ActionOption> actOptions
	{
		get
		{
			return new List<ActionOption>();
		}
	}
	#endregion

	#region [ILogicObject Implementation]
	public virtual string titleName
	{
		get
		{
			return partName;
		}
	}
	/// <summary>
	/// By default no conditions or functions are exposed; callers get null, not an empty
	/// dictionary.
	/// </summary>
	public virtual  Dictionary<string, ConditionData> conditionDict
	{
		get
		{
			return null;
		}
	}
	public virtual  Dictionary<string, FunctionData> functionDict
	{
		get
		{
			return null;
		}
	}
	public virtual  GameLogic.IndexNode<ILogicObject> createIndexNode()
	{
		return new GameLogic.IndexNode<ILogicObject>(partName,this);
	}
	#endregion

	/// <summary>
	/// Null here, yet checkMBTIMask reads it for any nonzero mask, so personality-filtered
	/// reactions need a subclass that overrides this.
	/// </summary>
	virtual public MBTI_Data mbti
	{
		get
		{
			return null;
		}
	}
	/// <summary>
	/// onMoveStart and onMoveEnd run from the controller's start and stop callbacks; onMoving runs
	/// on each update while the controller is in the Move state.
	/// </summary>
	protected virtual void onMoveStart()
	{
	}
	protected virtual void onMoving()
	{
	}
	protected virtual void onMoveEnd()
	{
	}

	protected virtual void onVerticalMovement(bool isVer)
	{
	}

	/// <summary>
	/// These read through m_animator, which Awake takes from a child CharacterAnimator; they throw
	/// if that child is missing.
	/// </summary>
	public CharacterAnimator.State state
	{
		get
		{
			return m_animator.state;
		}
	}
	public CharacterAnimator.StateType stateType
	{
		get
		{
			return m_animator.currentStateType;
		}
	}
	public CharacterAnimator animator
	{
		get { return m_animator; }
	}

	public Sprite faceSprite
	{
		get
		{
			return m_animator.faceSprite;
		}
	}
	public virtual bool canChangeScene
	{
		get
		{
			return true;
		}
	}
	public virtual bool canDoAct
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// Setting this does not add the character to the place's bookList; only cancelBook touches
	/// that list.
	/// </summary>
	public Goods.UserPlace targetPlace
	{
		set
		{
			m_targetPlace = value;
		}
		get
		{
			return m_targetPlace;
		}
	}

	public float layer
	{
		get
		{
			return m_layer;
		}
	}

	virtual public int homeId
	{
		get
		{
			return -1;
		}
	}
	virtual public int schoolId
	{
		get
		{
			return -1;
		}
	}
	virtual public int companyId
	{
		get
		{
			return -1;
		}
	}

	/// <summary>
	/// getPackEnabledActList uses canAct to drop options before checking them; the base allows
	/// every option.
	/// </summary>
	virtual public bool canAct(ActionOption ao)
	{
		return true;
	}
	/// <summary>
	/// Null in this class, yet init, _resetInfo, say, onGameTimeUpdate, the currentUsing methods
	/// and immediatelyMoveTo all dereference it, so a subclass must return a controller before any
	/// of these run.
	/// </summary>
	virtual public ActionController actController
	{
		get
		{
			return null;
		}
	}

	/// <summary>
	/// Adds both handlers at once; releaseMoveEvent must be given the same delegate instances to
	/// remove them.
	/// </summary>
	public void registerMoveEvent(onMoveStartDelegate startEvent
        , onMoveStopDelegate stopEvent)
	{
		this._onMoveStartEvent += startEvent;
		this._onMoveStopEvent += stopEvent;
	}
	public void releaseMoveEvent(onMoveStartDelegate startEvent, onMoveStopDelegate stopEvent)
	{
		this._onMoveStartEvent -= startEvent;
		this._onMoveStopEvent -= stopEvent;
	}

	public void registerActionEvent(onActionUpdateDelegate act, onActionClassUpdatDelegatee actClass,onActionClassResetDelegate reset)
	{
		this._onActionUpdate += act;
		this._onActionClassUpdate += actClass;
		this._onActionClassReset += reset;
	}
	public void releaseActionEvent(onActionUpdateDelegate act, onActionClassUpdatDelegatee actClass,onActionClassResetDelegate reset)
	{
		this._onActionUpdate -= act;
		this._onActionClassUpdate -= actClass;
		this._onActionClassReset -= reset;
	}
    public void registerLeaveSceneEvent(onLeaveSceneDelegate del)
    {
        _onLeaveSceneEvent += del;
    }
    public void releaseLeaveSceneEvent(onLeaveSceneDelegate del)
    {
        _onLeaveSceneEvent -= del;
    }
	/// <summary>
	/// An empty name returns null, and a name not in attributeDict throws an Exception that carries
	/// the name, so callers may only ask for registered attributes.
	/// </summary>
	public AttributeObject getAttribute(string name)
	{
		if(name==string.Empty)
		{
			return null;
		}
		if(!attributeDict.ContainsKey(name))
		{
            throw new Exception("该属性不存在!:" + name);
		}
		return attributeDict[name];
	}

    /// <summary>
    /// The order matters: the controller must exist before its callbacks are registered, m_layer is
    /// read from the starting z before anything moves the character, and goodsPack is bound before
    /// its event is hooked. If no child is named Canvas, FindChild returns null and the
    /// GetComponent call throws.
    /// </summary>
    void Awake()
    {
        //step 1,init MovementController
        m_movement = transform.GetComponent<PathMovementController>();
        m_movement.registerEvent(new PathMovementController.onFlipDelegate(_onFlip),
        new PathMovementController.onStartDelegate(_onMoveStart),
        new PathMovementController.onStopDelegate(_onMoveEnd),
        new PathMovementController.onVerticalMovement(_onVerticalMovement));

        //step 2,init Animator
        m_animator = GetComponentInChildren<CharacterAnimator>();
        m_layer = transform.position.z;

        //step 3,audioPlayer
        m_audioPlayer = GetComponent<AudioPlayer>();

		//step 4 init goodsPack
		goodsPack.bind(this);
		m_canvas = transform.FindChild("Canvas").GetComponent<Canvas>();
		goodsPack.onItemActChangedEvent += _onPackItemActChanged;

    }

    void Start()
    {
    }

    void Update()
    {
        // Keeps the sound-effect volume in step with the system setting; distance falloff is
        // applied separately through volumeRate in _audioDecay.
        if (m_audioPlayer != null)
        {
            m_audioPlayer.volumeSystemRate = GameWorldManager.instance.system.audio_SoundEffectVolume;
        }
        // While the think bubble is active and the character is in the Sleeping state, the bubble
        // moves to a side offset chosen by the sign of the x scale, because a negative scale
        // mirrors the character. In every other state the bubble sits at the origin.
        if (thinker.isActiveAndEnabled)
        {
            if (m_animator.state == CharacterAnimator.State.Sleeping)
            {
                if (transform.localScale.x < 0)
                {
                    thinker.transform.localPosition = new Vector3(130, -35, 0);
                }
                else
                {
                    thinker.transform.localPosition = new Vector3(-80, -35, 0);
                }
            }
            else
            {
                thinker.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
    }

	/// <summary>
	/// Hooks action start to open the think bubble and action end to close it, puts the character
	/// back on its home z, and plays the idle animation.
	/// </summary>
	virtual public void init()
	{
		actController.registerActionStartEvent(_onStartAct);
		actController.registerActionEndedEvent(_onStopAct);
		Vector3 pos = transform.position;
		pos.z = m_layer;
		transform.position = pos;

		idle();
	}
	/// <summary>
	/// This full reset also empties the pack and runs the subclass hook _onResetInfo.
	/// </summary>
	public void resetInfo()
	{
        goodsPack.clear();
        _resetInfo();
        _onResetInfo();
    }

    /// <summary>
    /// Shared by resetInfo, enterScene, onSceneChanged and onLeaveGameSceneStage. The move callback
    /// is dropped and the booking is cancelled before halt, so if halt reports a stop, _onMoveEnd
    /// falls back to _tryEnterPlace, which then does nothing.
    /// </summary>
    protected void _resetInfo()
    {
        if (m_audioPlayer != null)
        {
            m_audioPlayer.stopAudio();
        }

        m_moveEndEvent = null;

        cancelBook();

        actController.stopAction(ActionController.ActionEndType.System);
        Vector3 pos = transform.position;
        pos.z = m_layer;
        transform.position = pos;

        m_upUIConTimer = 0;
        m_upUIWisTimer = 0;
        m_upUICharmTimer = 0;
        m_speakTimer = 0;
        m_waitAnim = null;

        m_wordList.Clear();

        halt();
        thinkEnd();

        uiSpeakFrame.gameObject.SetActive(false);
    }
    protected virtual void _onResetInfo()
    {

    }

	/// <summary>
	/// Frame tick from the caller: movement advances by the given deltaTime, while the speech timer
	/// uses Time.deltaTime instead. Audio falloff is recalculated last from the distance to the
	/// player.
	/// </summary>
	public override void update(float deltaTime)
	{
		if(faceId != m_animator.faceId)
		{
			m_animator.faceId = faceId;
		}
        if (faceAgeType != m_animator.faceAgeType)
        {
            m_animator.faceAgeType = faceAgeType;
        }
		m_movement.update(deltaTime);
		if(m_movement.state == PathMovementController.State.Move)
		{
			onMoving();
		}

		_updateUIDirection();

        _updateSpeek(Time.deltaTime);

        _onUpdate(deltaTime);

        _audioDecay();

	}

    /// <summary>
    /// Game-clock tick, separate from the frame tick: the pack and the action controller advance by
    /// the game-time delta the caller passes.
    /// </summary>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        goodsPack.onGameTimeUpdate(gameDeltaTime);
        actController.update(gameDeltaTime);
        _onGameTimeUpdate(gameDeltaTime);
	}

    virtual public void onActionStart(Character user, Action act)
    {
    }
    virtual public void onActionDoing(Character user, Action act)
    {
    }
    virtual public void onActionEnd(Character user, Action act, ActionController.ActionEndType endType)
    {
    }
    virtual public void onActionConditionFailed(Character user, Action act)
    {
    }
    virtual public void onActionHardDoing(Character user, Action act)
    {
    }

	virtual public bool addFeature(string featureId,int lv)
	{
		return  false;
	}
	virtual public bool removeFeature(string featureId)
	{
		return false;
	}

	/// <summary>
	/// Returns true only while the current action belongs to an ItemGoods with this id; the next
	/// two methods test the class id, and the id together with the state name, the same way.
	/// </summary>
	public bool currentUsingItemId(string itemId)
	{
		if(actController.currentAct != null && actController.currentAct.ownerPart is ItemGoods)
		{
			ItemGoods ig = actController.currentAct.ownerPart as ItemGoods;
			if(ig.itemData.id == itemId)
			{
				return true;
			}
		}
		return false;
	}
	public bool currentUsingItemClass(int itemClass)
	{
		if(actController.currentAct != null && actController.currentAct.ownerPart is ItemGoods)
		{
			ItemGoods ig = actController.currentAct.ownerPart as ItemGoods;
			if(ig.itemData.classId == itemClass)
			{
				return true;
			}
		}
		return false;
	}
	public bool currentUsingItemState(string itemId,string state)
	{
		if(actController.currentAct != null && actController.currentAct.ownerPart is ItemGoods)
		{
			ItemGoods ig = actController.currentAct.ownerPart as ItemGoods;
			if(ig.itemData.id == itemId && ig.stateIndexName == state)
			{
				return true;
			}
		}
		return false;
	}



	/// <summary>
	/// While the timer is positive, the marker rises by attributeUpSpeed*Time.deltaTime each frame
	/// and every child Image gets alpha timer/attributeUpUITime. With the defaults, a marker 0.25 s
	/// from the end has alpha 0.25 and rises 40 units per second. At zero it snaps back to
	/// defaultPos and hides. Nothing advances while the system is paused. The timer is passed by
	/// ref, so the caller's field is updated.
	/// </summary>
	private void _updateAttributeUpUI(RectTransform rt,Vector3 defaultPos,ref float timer)
	{
		if(GameWorldManager.instance.system.pause)
		{
			return;
		}
		float delta = Time.deltaTime;
		if(timer > 0)
		{
			timer -= delta;
			if(timer <= 0)
			{
				timer = 0;
				if(rt.gameObject.activeSelf)
				{
					rt.localPosition = defaultPos;
					rt.gameObject.SetActive(false);
				}
				return ;
			}
			Vector3 moveDelta = new Vector3(0,attributeUpSpeed*delta);
			float alpha = timer/attributeUpUITime;
			if(rt.gameObject.activeSelf)
			{
				rt.localPosition += moveDelta;
				Image[] imgs = rt.GetComponentsInChildren<Image>();
				foreach(Image img in imgs)
				{
					var color = img.color;
					color.a = alpha;
					img.color = color;
				}
			}

		}
	}
	/// <summary>
	/// Starts a marker only if its timer is not already running, so repeated calls during the
	/// animation neither restart nor extend it.
	/// </summary>
	protected void _showUpUI(RectTransform rt,ref float timer)
	{
		if(timer > 0)
		{
			return ;
		}
		rt.gameObject.SetActive(true);
		timer = attributeUpUITime;
	}

	virtual protected void _onUpdate(float deltaTime)
	{
	}
    virtual protected void _onGameTimeUpdate(float gameDeltaTime)
	{
	}
	
	virtual public bool scenePermission(GameScene gs)
	{
		return true;
	}

    /// <summary>
    /// Each calendar notification forwards its argument unchanged to a matching protected hook.
    /// </summary>
    public void onYearChanged(int addYear)
    {
        _onYearChanged(addYear);
    }
    public void onSeasonChanged(int addSeason)
    {
        _onSeasonChanged(addSeason);
    }
    public void onDayChanged(int addDay)
    {
        _onDayChanged(addDay);
    }
    public void onHourChanged(int addHour)
    {
        _onHourChanged(addHour);
    }
    public void onMinuteChanged(int addMinute)
	{
        _onMinuteChanged(addMinute);
    }

    virtual protected void _onYearChanged(int addYear)
    {
    }
    virtual protected void _onSeasonChanged(int addSeason)
    {
    }
    virtual protected void _onDayChanged(int addDay)
    {
    }
    virtual protected void _onHourChanged(int addHour)
    {
    }
    virtual protected void _onMinuteChanged(int addMinute)
    {
    }

    virtual protected void _onLeaveScene(GameScene targetScene)
    {
    }
    virtual protected void _onEnterScene(GameScene currentScene)
    {
    }
    virtual protected void _onSceneChanged(GameScene scene)
    {
    }
	
	public void setFace(int faceId) 
	{
		m_animator.faceId = faceId;
	}

    public void setFaceAgeType(int faceAgeType)
    {
        m_animator.faceAgeType = faceAgeType;
    }

    /// <summary>
    /// Places the character just in front of or behind a depth: targetZ 5 gives 4.98 when front is
    /// true and 5.02 otherwise. resetLayer returns the character to m_layer.
    /// </summary>
    public void setLayer(float targetZ, bool front)
    {
        Vector3 pos = transform.position;
        pos.z = targetZ + (front ? -0.02f : 0.02f);
        transform.position = pos;
    }

    public void resetLayer()
    {
        Vector3 pos = transform.position;
        pos.z = m_layer;
        transform.position = pos;
    }

    /// <summary>
    /// Uses reaction table 0 and returns the first of PlayerText1 to PlayerText4 whose MBTI mask
    /// matches, checked in that order, or DefaultText if none match. Because a zero mask always
    /// matches, a reaction whose MBTI1 is 0 always yields PlayerText1. An unknown id logs a warning
    /// and returns an empty string, as does a missing table.
    /// </summary>
    public string getReactionWords(int reActId)
    {
        string words = string.Empty;
        Dictionary<int, TBL_Reaction> reTbls;
        reTbls = TableDataManager<TBL_Reaction>.instance.getTbls(0);
        if (reTbls != null)
        {
            TBL_Reaction reaction;
            if (reTbls.TryGetValue(reActId, out reaction))
            {
                if (checkMBTIMask(reaction.MBTI1))
                {
                    words = reaction.PlayerText1;
                }
                else if (checkMBTIMask(reaction.MBTI2))
                {
                    words = reaction.PlayerText2;
                }
                else if (checkMBTIMask(reaction.MBTI3))
                {
                    words = reaction.PlayerText3;
                }
                else if (checkMBTIMask(reaction.MBTI4))
                {
                    words = reaction.PlayerText4;
                }
                else
                {
                    words = reaction.DefaultText;
                }
            }
            else
            {
                Debug.LogWarning("Not found Reaction! ID:" + reActId);
            }
        }
        return words;
    }

    public bool checkMBTIMask(int mask)
    {
        // A zero mask places no demand and never reads mbti.
        if (mask == 0)
        {
            return true;
        }
        var data = mbti;
        if (Func.IsSomeValueInMask(mask, 0x1) && data.IE <= 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x2) && data.IE > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x4) && data.SN > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x8) && data.SN <= 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x10) && data.FT > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x20) && data.FT <= 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x40) && data.PJ > 0)
        {
            return false;
        }
        if (Func.IsSomeValueInMask(mask, 0x80) && data.PJ <= 0)
        {
            return false;
        }
        return true;
    }
	public void sayRandomWord(string wordOrRectionId,int weight = 0)
	{
		say(_tryBuildRandomWord(wordOrRectionId),weight);
	}
    /// <summary>
    /// Adds every alternative of the text or reaction, in the order Func.RandomList returns, behind
    /// lines already queued.
    /// </summary>
    public void addRandomWordQueue(string wordOrRectionId)
    {
        foreach (var e in _tryBuildRandomWordsList(wordOrRectionId))
        {
            m_randomWordQueue.Enqueue(e);    
        }
    }
    /// <summary>
    /// Speaks at most one queued line per call, and only when a random draw in [0,1) is below
    /// probability; the default 1.0 always passes, 0 never does, and an empty queue does nothing.
    /// </summary>
    public void sayWordWithRandomWordQueue(int weight = 0,double probability = 1.0)
    {
        if (m_randomWordQueue.Count > 0 && Func.random.NextDouble() < probability)
        {
            say(m_randomWordQueue.Dequeue(),weight);
        }
    }
    public void clearRandomWordQueue()
    {
        m_randomWordQueue.Clear();
    }

	/// <summary>
	/// With no bubble up, the line is shown at once. With a bubble up, a line of equal or higher
	/// weight replaces it and discards the pending list; a lighter line can only overwrite the
	/// first pending entry when it outweighs that entry, and is otherwise dropped. Display time is
	/// text length times characterTalkSpeed, raised to at least characterTalkMinTime: 10 characters
	/// at 0.1 s give 1 s, lifted to 2 s if the minimum is 2.
	/// </summary>
	public void say(string text,int weight = 0)
	{
		if(text == null || text == string.Empty)
		{
			return ;
		}
	    if (actController.currentAct != null)
		{
		    if (actController.currentAct.data.Name == "睡觉")//睡着的人不会说话
		    {
		        return;
		    }
		}

		var config = GameWorldManager.instance.system;
		if(m_speakTimer > 0)
		{
			if(weight >= m_currentWord.weight)
			{
                m_currentWord = new Word(text, weight);
                m_speakTimer = text.Length * config.characterTalkSpeed;
				if(m_speakTimer < config.characterTalkMinTime)
				{
					m_speakTimer = config.characterTalkMinTime;
				}
				_say(text);
				m_wordList.Clear();
			}
			else if(m_wordList.Count > 0)
			{
				if(weight > m_wordList[0].weight)
				{
					m_wordList[0].text = text;
					m_wordList[0].weight = weight;
				}
			}
		}
		else
		{
            uiSpeakFrame.gameObject.SetActive(true);
            m_speakTimer = text.Length * config.characterTalkSpeed;
			if(m_speakTimer < config.characterTalkMinTime)
			{
				m_speakTimer = config.characterTalkMinTime;
			}
			m_currentWord = new Word(text,weight);
			_say(text);
		}
        if (m_audioPlayer != null)
        {
            m_audioPlayer.playAudio(1, true);
        }
	}

	private void _say(string text)
	{
        uiSpeakText.text = text;
	}

    /// <summary>
    /// Sends the text to a newly created SystemSpeaker prefab instead of this character's bubble,
    /// so weights, timing and the sleep check are bypassed; only the sound comes from this
    /// character.
    /// </summary>
    public void say_system(string text)
    {
        var speaker = PrefabFactory.instance.create<SystemSpeaker>(DataPathManager.resPrefabLoadPath + "Modules/GameSystemSpeaker");
        speaker.say(text);

        if (m_audioPlayer != null)
        {
            m_audioPlayer.playAudio(1, true);
        }
    }

	/// <summary>
	/// Text that parses as an int is treated as a reaction id and replaced by that reaction's
	/// words; if these are empty, the digits themselves are spoken, so "12" with no reaction 12 is
	/// spoken as "12".
	/// </summary>
	private List<string> _tryBuildRandomWordsList(string wordOrRectionId)
	{
		int reId;
		if(int.TryParse(wordOrRectionId,out reId))
		{
			string words = getReactionWords(reId);
			if(words != string.Empty)
			{
				wordOrRectionId = words;
			}
		}
        return Func.RandomList(_buildWordList(wordOrRectionId));
	}

	/// <summary>
	/// Resolves the text the same way as the list version, but picks one alternative with
	/// Func.Random.
	/// </summary>
	private string _tryBuildRandomWord(string wordOrRectionId)
	{
		int reId;
		if(int.TryParse(wordOrRectionId,out reId))
		{
			string words = getReactionWords(reId);
			if(words != string.Empty)
			{
				wordOrRectionId = words;
			}
		}

        return Func.Random(_buildWordList(wordOrRectionId));
	}

    /// <summary>
    /// Splits on "||" and drops empty pieces, so "Hi||Hello||" gives two entries; text without the
    /// separator becomes a one-item list.
    /// </summary>
    private List<string> _buildWordList(string words)
    {
        var lst = new List<string>();

        if (words.Contains("||"))
        {
            var strArr = words.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(var e in strArr)
            {
                lst.Add(e);
            }
        }
        else
        {
            lst.Add(words);
        }
        return lst;
    }

	public void think(string imageName,float time=0)
	{
        thinker.openThinkBox(imageName, time);
	}
    public void thinkEnd()
    {
        thinker.closeThinkBox();
    }

	/// <summary>
	/// Places the animator child at pos and sets facing. The x scale is negated only when its sign
	/// disagrees with isRight: scale.x -1 with isRight true gives 1*-1 &lt; 0, so it flips to 1.
	/// When noAnim is true, the animation is left as it is.
	/// </summary>
	public void playAnim(CharacterAnimator.State anim,Vector2 pos,bool isRight,bool noAnim=false)
	{
		m_animator.transform.localPosition = pos;
		if(!noAnim)
		{
			// Sit_Front is shown with the Idle_Back animation.
			if(anim == CharacterAnimator.State.Sit_Front)
			{
				anim = CharacterAnimator.State.Idle_Back;
			}
			m_animator.play(anim);
		}
		int dir = isRight?1:-1;
		Vector3 currentScale = transform.localScale;
		if(dir*currentScale.x < 0)
		{
			currentScale.x *= -1;
			transform.localScale = currentScale;
		}
 
        switch(anim)
        {
            case CharacterAnimator.State.Sit_Front:
            case CharacterAnimator.State.Sit_Back:
                m_audioPlayer.playAudio(2);
                break;
            case CharacterAnimator.State.Sleep:
                m_audioPlayer.playAudio(3);
                break;
            default:break;
        }
	}

	/// <summary>
	/// When skip is true, the settled Sitting_* state plays instead of the sit-down transition; the
	/// animator's current AnimState is returned right after play.
	/// </summary>
	public AnimState sitDown(bool isFront,bool isRight,bool skip = false)
	{
		if(isFront)
		{
			m_animator.play(skip?"Sitting_Front":"Sit_Front");
		}
		else
		{
			m_animator.play(skip?"Sitting_Back":"Sit_Back");
		}
		int dir = isRight?1:-1;
		Vector3 currentScale = transform.localScale;
		if(dir*currentScale.x < 0)
		{
			currentScale.x *= -1;
			transform.localScale = currentScale;
		}

        m_audioPlayer.playAudio(2);

        return m_animator.currentAnim;
	}
    public AnimState sleep(bool isRight, bool skip = false)
    {
        m_animator.play(skip ? "Sleeping" : "Sleep");
        int dir = isRight ? 1 : -1;
        Vector3 currentScale = transform.localScale;
        if (dir * currentScale.x < 0)
        {
            currentScale.x *= -1;
            transform.localScale = currentScale;
        }

        m_audioPlayer.playAudio(3);

        return m_animator.currentAnim;
    }

	/// <summary>
	/// Drops any pending move callback, so a move interrupted by idle never runs its completion
	/// callback; it also recentres the animator child and stops audio.
	/// </summary>
	public void idle()
	{
		m_moveEndEvent = null;
		m_animator.transform.localPosition = Vector3.zero;
		m_animator.play("Idle_Front");

        if (m_audioPlayer != null)
        {
            m_audioPlayer.stopAudio();
        }
	}
	public void act(bool isRight)
	{
		m_animator.play("Idle_Back");

		int dir = isRight?1:-1;
		Vector3 currentScale = transform.localScale;
		if(dir*currentScale.x < 0)
		{
			currentScale.x *= -1;
			transform.localScale = currentScale;
		}
	}
	#region [GoodsPack]
	/// <summary>
	/// The complaint goes through the normal say path at weight 0, so it obeys the bubble's weight
	/// rules.
	/// </summary>
	public void onPackFull()
	{
		say("东西太多,拿不下了...");
	}
	/// <summary>
	/// Linear scans of the pack in list order; the single-item versions return the first match or
	/// null, and the list versions return a new list that may be empty.
	/// </summary>
	public ItemGoods findItem(string itemId)
	{
		foreach(var item in goodsPack.itemList)
		{
			if(item.itemId ==  itemId)
			{
				return item;
			}
		}
		return null;
	}
	public List<ItemGoods> findItemList(string itemId)
	{
		List<ItemGoods> list = new List<ItemGoods>();
		foreach(var item in goodsPack.itemList)
		{
			if(item.itemId ==  itemId)
			{
				list.Add(item);
			}
		}
		return list;
	}
	public ItemGoods findItemByClass(int classId)
	{
		foreach(var item in goodsPack.itemList)
		{
			if(item.itemData.classId ==  classId)
			{
				return item;
			}
		}
		return null;
	}
	public List<ItemGoods> findItemListByClass(int classId)
	{
		List<ItemGoods> list = new List<ItemGoods>();
		foreach(var item in goodsPack.itemList)
		{
			if(item.itemData.classId ==  classId)
			{
				list.Add(item);
			}
		}
		return list;
	}

    /// <summary>
    /// The item is created in the located scene's own pack instead and placed at the character's x
    /// and y, keeping the z it was created with, then activated.
    /// </summary>
    public void onPackFull(ItemData item)
    {
        onPackFull();
        ItemGoods ig = this.locatedScene.goodsPack.create(item, null);
        Vector3 pos = transform.localPosition;
        pos.z = ig.transform.localPosition.z;
        ig.transform.localPosition = pos;
        ig.gameObject.SetActive(true);
    }

	/// <summary>
	/// Returns null for an id unknown to ItemFactory.
	/// </summary>
	public ItemGoods createItem(string itemId,int lv)
	{
		ItemData data;
		if(!ItemFactory.instance.itemDict.TryGetValue(itemId,out data))
		{
            return null;
		}
		return goodsPack.create(data, lv);
	}
	public void destroyItem(string itemId)
	{
		ItemGoods ig = goodsPack.findItemGoods(itemId);
		if(ig == null)
		{
			return ;
		}
		goodsPack.destroy(ig);
	}
	/// <summary>
	/// Items not held in this pack are ignored.
	/// </summary>
	public void discardItem(ItemGoods ig,IGoodsPackOwner target = null)
	{
		if(!goodsPack.itemList.Contains(ig))
		{
			return ;
		}
		goodsPack.discard(ig,target);
	}
	public void getItem(ItemGoods ig, GoodsPack from)
	{
		from.swap(ig, goodsPack);
	}
	/// <summary>
	/// Returns false without moving the item when the target pack rejects its class; passing false
	/// for checkItemClass skips that test.
	/// </summary>
	public bool giveItem(ItemGoods ig,GoodsPack to,bool checkItemClass=true)
	{
        if (checkItemClass && !to.checkGoodsClass(ig.itemData.classId))
        {
			return false;
		}
		goodsPack.swap(ig, to);
		return true;
	}
	public void onAddItem(ItemGoods ig,bool isLoadData)
	{
		_onAddItem(ig,isLoadData);
	}
	public void onRemoveItem(ItemGoods ig)
	{
		_onRemoveItem(ig);
	}
	public void onItemStateChanged(ItemGoods ig,List<Feature> oldFeatures,List<Feature> newFeatures)
	{
		_onItemStateChanged(ig,oldFeatures,newFeatures);
	}
	/// <summary>
	/// Destroys the GameObject of every listed item, then calls the subclass hook; the list itself
	/// is not changed here.
	/// </summary>
	public void onClearPack()
	{
		foreach(var item in goodsPack.itemList)
		{
            UnityEngine.Object.Destroy(item.gameObject);
		}
		_onClearPack();
	}
	protected virtual void _onAddItem(ItemGoods ig,bool isLoadData)
	{
	}
	protected virtual void _onRemoveItem(ItemGoods ig)
	{
	}
	protected virtual void _onItemStateChanged(ItemGoods ig,List<Feature> oldFeatures,List<Feature> newFeatures)
	{
	}
	protected virtual void _onClearPack()
	{
	}


	#endregion

	/// <summary>
	/// Clears and refills actEnabledDict_Pack on each call. Options rejected by canAct are left out
	/// of both the dictionary and the result. The rest are recorded as enabled when their checker
	/// passes with a null argument or has unusableHardAct set, and only enabled ones are returned.
	/// </summary>
	public List<ActionOption> getPackEnabledActList()
	{
		var list = new List<ActionOption>();
		actEnabledDict_Pack.Clear();
		foreach(var ao in goodsPack.getActOpts())
		{
			if(!canAct(ao))
			{
				continue;
			}
			bool can = ao.checker.check(null) || ao.checker.unusableHardAct ;
			actEnabledDict_Pack[ao] = can;
			if(can)
			{
				list.Add(ao);
			}
		}
		return list;
	}

	public void leaveGoods()
	{
		if(currentEnterGoods != null)
		{
			currentEnterGoods.leave(this);
		}
	}
	/// <summary>
	/// A second call does nothing, because the place reference is cleared.
	/// </summary>
	public void cancelBook()
	{
		if(m_targetPlace != null)
		{
			m_targetPlace.bookList.Remove(this);
			m_targetPlace = null;
		}
	}
	virtual public void onBookPlaceEmpty(Goods g)
	{
	}
	virtual public void onBookPlaceEngaged(Goods g)
	{
	}
	virtual public bool reaction(int reactId,float SayChance=100)
	{
		return true;
	}
	
	virtual public void onEnterGoods(Goods goods)
	{
	}
	virtual public void onLeaveGoods(Goods goods)
	{
	}
	virtual public void onGoodsEngaged(Goods goods)
	{
	}
	virtual public void onGoodsEmpty(Goods goods)
	{
	}
	virtual public void onUsedGoodsActUpdate(Goods goods)
	{
	}
	virtual protected void _onPackItemActChanged(ItemGoods ig)
	{
	}

	virtual public bool readyEnterScene(GameScene scene)
	{
		return true;
	}
    /// <summary>
    /// The subclass hook runs before outside listeners, so listeners see whatever the subclass
    /// changed.
    /// </summary>
    public void leaveScene(GameScene targetScene)
    {
        _onLeaveScene(targetScene);
        if (_onLeaveSceneEvent != null)
        {
            _onLeaveSceneEvent(this, targetScene);
        }
    }
    /// <summary>
    /// Resets transient state before the subclass hook, but unlike resetInfo it keeps the pack and
    /// skips _onResetInfo.
    /// </summary>
    public void enterScene(GameScene currentScene)
    {
        _resetInfo();
        _onEnterScene(currentScene);
    }
    /// <summary>
    /// Listeners registered for action-class reset are notified between the shared reset and the
    /// subclass hook.
    /// </summary>
    public void onSceneChanged(GameScene scene)
    {
        _resetInfo();
        if (_onActionClassReset != null)
        {
            _onActionClassReset();
        }
        _onSceneChanged(scene);
    }
		
    public void onLeaveGameSceneStage()
    {
        _resetInfo();
        _onResetInfo();
    }
  

	/// <summary>
	/// Moves at once, without pathing. The destination is snapped to the map's vertical-line
	/// intersection when one exists, otherwise used as given, and then posOffset is added. The x
	/// scale flips when its sign disagrees with isRight, and the controller is told the facing. The
	/// final halt asks for a notification only when needNotifyHaltEvent is true and a place is
	/// booked.
	/// </summary>
	public void immediatelyMoveTo(Vector2 destination,bool isRight,bool needNotifyHaltEvent = true)

	{
		var t = transform;
		var pos = t.position;
        if (Map.instance.getVerticalLineIntersection(destination, ref m_lastDest))
        {
            pos.x = m_lastDest.x;
            pos.y = m_lastDest.y;
        }
        else
        {
            pos.x = destination.x;
            pos.y = destination.y;
        }
		t.position = pos + (Vector3)posOffset;

		if(t.localScale.x > 0 && !isRight ||
		   t.localScale.x < 0 && isRight)
		{
			Vector3 scale = t.localScale;
			scale.x *= -1;
			t.localScale = scale;
		}

		m_movement.setFacingRight(isRight);

		m_movement.halt(needNotifyHaltEvent && targetPlace != null?true:false);
	}
    public void immediatelyMoveTo(GameScene gs)
    {
        immediatelyMoveTo(gs.gateway.transform.position,gs.gateway.isRight,true);
    }
	public void immediatelyMoveTo(Part part,bool isRight)
	{
		immediatelyMoveTo(part.transform.position,isRight,true);
	}
	public bool immediatelyMoveTo(ImmediatelyActData data)
	{
		return immediatelyMoveTo(data.goodsClass,data.goodsIndex,data.actionClassId);
	}
	/// <summary>
	/// The old booking and action are cleared first, then the goods is looked up in the current
	/// scene by class and index. The method returns false if the goods is missing, has no empty
	/// place, or offers no enabled action of actClassId for this character. Otherwise it books a
	/// place, moves there facing right without halt notification, hands the new action to the
	/// subclass hook, and enters the goods through targetPlace, which the booking must have set.
	/// </summary>
	public bool immediatelyMoveTo(int goodsClassId,int goodsIndex,int actClassId)
	{
		cancelBook();
		actController.stopAction(ActionController.ActionEndType.System);

		var gs = GameWorldManager.instance.sceneManager.currentScene;
		var go = gs.findGoods(goodsClassId,goodsIndex);
		if(go == null || !go.haveEmptyPlace)
		{
			return false;
		}
		ActionOption ao;
		if(!go.getEnabledActDictWithClass(this).TryGetValue(actClassId,out ao))
		{
			Debug.LogWarning("Not found Action ClassID:"+actClassId);
			return false;
		}
		immediatelyMoveTo(go.bookPlace(this,false),true,false);

		_onImmediatelyMoveAndAct(ao.createAction(go));
		targetPlace.goods.enter(this,true);
		
		return true;
	}
	protected virtual void _onImmediatelyMoveAndAct(Action act)
	{
	}

    public void halt()
	{
		m_movement.halt();
	}
	//return
	// -1：路径不通
	//  0:已经在目标位置
	//  1:正常移动
	public int moveTo(Vector2 destination,moveEvent moveEventDel = null)
    {
        m_moveEndEvent = moveEventDel;
		// The controller receives the facing taken from the x scale sign before a new route
		// starts.
		m_movement.setFacingRight(transform.localScale.x<0?false:true);
		var map = Map.instance;
		// The destination is projected onto the map first; only if that succeeds is the current
		// ground point projected too, which is the position minus posOffset with y raised by 0.01.
		bool beEnteredMap = map.getVerticalLineIntersection(destination,ref m_lastDest);
		if(beEnteredMap)
		{
            beEnteredMap = map.getVerticalLineIntersection(transform.position - new Vector3(posOffset.x, posOffset.y - 0.01f), ref m_lastOrigin);
		}
		// A gap of at most 0.001 counts as arrived: the stored callback runs and is cleared, or
		// without one the booked place is entered, and 0 is returned without pathing.
		if((m_lastDest - m_lastOrigin).magnitude <= 0.001f)
		{
			if(m_moveEndEvent != null)
			{
				m_moveEndEvent();
				m_moveEndEvent = null;
			}
			else
			{
				_tryEnterPlace();
			}
			return 0;
		}

		int ret = -1;
		if(beEnteredMap)
		{
			// Temporary nodes join origin and destination to the map graph for the search and are
			// removed afterwards whether or not a path was found; a failed search or a null node
			// leaves the result at -1.
			Map.Node originNode = map.addSingleNode(m_lastOrigin,false);
			Map.Node destNode   = map.addSingleNode(m_lastDest);
			if(originNode != null && destNode != null)
			{
                Vector3[] points;
                if (Map.instance.getShortestPathPoints(originNode, destNode, out points, posOffset))
                {
                    m_movement.move(points);
                    ret = 1;
                }
                else
                {
                    ret = -1;
                }
			}
			map.removeSingleNode(originNode,false);
			map.removeSingleNode(destNode,false);
		}
		return ret;
	}

	/// <summary>
	/// Enters the booked place's goods unless the character is already inside that goods at exactly
	/// that place.
	/// </summary>
	protected void _tryEnterPlace()
	{
		if(targetPlace != null)
		{
			if(currentEnterGoods == null || currentEnterGoods.findPlace(this) != targetPlace)
			{
				//这么设计的原因是UserPlace可能预留给别人了，别人抢先占领了UserPlace所属的place导致的
				targetPlace.goods.enter(this,false);
			}
		}
	}
	public void waitAnim(AnimState anim)
	{
		m_waitAnim = anim;
	}
	
	/// <summary>
	/// For item-making actions the think-bubble icon comes from the recipe, otherwise from the
	/// action data; a null or empty icon shows no bubble, and the subclass hook runs either way.
	/// </summary>
	private void _onStartAct(Action act)
	{
		string icon = null;
        if (act.checker is GameItemMakeAction)
        {
            icon = (act.checker as GameItemMakeAction).formulaData.icon;
        }
        else
        {
            icon = act.data.Icon;
        }
		if(icon != null && icon != string.Empty)
		{
			think(icon);
		}
		_onStartActEx(act);
	}
	private void _onStopAct(Action act,ActionController.ActionEndType type)
	{
		thinkEnd();
		_onStopActEx(act,type);
	}

	virtual protected void _onStartActEx(Action act)
	{
	}
	virtual protected void _onStopActEx(Action act,ActionController.ActionEndType type)
	{
	}
	//UI
	#region [UI]
	private void _updateSpeek(float deltaTime)
	{
		// When the time runs out, the first pending line is shown with a fresh time computed as in
		// say; with nothing pending, the bubble hides and the timer is set to exactly 0.
		if(m_speakTimer > 0)
		{
			if((m_speakTimer -= deltaTime) <= 0)
			{
				if(m_wordList.Count > 0)
				{
                    m_currentWord = m_wordList[0];
					_say(m_currentWord.text);
					m_wordList.Remove(m_currentWord);
					var config = GameWorldManager.instance.system;
					m_speakTimer = m_currentWord.text.Length * config.characterTalkSpeed;
					if(m_speakTimer < config.characterTalkMinTime)
					{
						m_speakTimer = config.characterTalkMinTime;
					}
				}
				else
				{
					m_speakTimer = 0;
                    uiSpeakFrame.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// A new move cancels any awaited animation, plays Run and audio clip 0, and runs the subclass
	/// hook before outside listeners.
	/// </summary>
	private void _onMoveStart()
	{
		m_animator.play("Run");
		m_waitAnim = null;
        if (m_audioPlayer != null)
        {
            m_audioPlayer.playAudio(0);
        }
		onMoveStart();
		if(_onMoveStartEvent != null)
		{
			_onMoveStartEvent();
		}
	}
	/// <summary>
	/// A callback stored by moveTo takes precedence over entering the booked place, so
	/// _tryEnterPlace is skipped when one exists; it is cleared after running so it fires only
	/// once.
	/// </summary>
	private void _onMoveEnd()
	{
		m_animator.play("Idle_Front");
        if (m_audioPlayer != null)
        {
            m_audioPlayer.stopAudio();
        }
		if(m_moveEndEvent != null)
		{
            m_moveEndEvent();
            m_moveEndEvent = null;
		}
		else
		{
			_tryEnterPlace();
		}
		onMoveEnd();
		if(_onMoveStopEvent != null)
		{
			_onMoveStopEvent();
		}
	}
	/// <summary>
	/// Ignores isRight and simply negates the x scale, so each call toggles the facing.
	/// </summary>
	private void _onFlip(bool isRight)
	{
		Vector3 scale = transform.localScale;
		scale.x *= -1;
		transform.localScale = scale;
	}
	/// <summary>
	/// Keeps the sign of the speech canvas's x scale equal to the character's; when the two scales'
	/// product is negative, the canvas flips and subclasses get _onUIDirectionUpdate.
	/// </summary>
	private void _updateUIDirection()
	{
		if(transform.localScale.x* uiCanvas.transform.localScale.x < 0)
		{
			Vector3 scale = uiCanvas.transform.localScale;
			scale.x*=-1;
			uiCanvas.transform.localScale = scale;

			_onUIDirectionUpdate();
		}
	}
	virtual protected void _onUIDirectionUpdate()
	{
	}
	/// <summary>
	/// Picks the stair nearest the character. During vertical movement the character sits just
	/// behind that stair's depth (+0.02), and when vertical movement ends it returns to m_layer.
	/// With no stairs in the scene, depth stays as it is and only the hook runs.
	/// </summary>
	private void _onVerticalMovement(bool isVer)
	{
		GameScene scene = locatedScene;
		float min = 9999999f;
		Stair targetStair = null;
		foreach(Stair stair in scene.stairs)
		{
			float dis = getDistance(stair);
			if(dis < min)
			{
				min = dis;
				targetStair = stair;
			}
		}
		//改变层数
		if(targetStair != null)
		{
			if(isVer)
			{
				setLayer(targetStair.transform.position.z,false);
			}
			else
			{
				resetLayer();
			}
		}

		onVerticalMovement(isVer);
	}

	#endregion

	override protected void _onLoad(BinaryReader reader)
	{

	}
	override protected void _onSave(BinaryWriter writer)
	{

	}
    /// <summary>
    /// Volume falls off linearly with distance to the player: full under audio_rangeMin, silent at
    /// or beyond audio_rangeMax, and 1 - (d - min)/(max - min) in between. With min 100, max 500
    /// and d 300, the rate is 1 - 200/400 = 0.5.
    /// </summary>
    private void _audioDecay()
    {
        if (m_audioPlayer == null)
            return;
        var gw = GameWorldManager.instance;
        float d = getDistance(gw.player);
        if (d < gw.system.audio_rangeMin)
        {
            m_audioPlayer.volumeRate = 1.0f;
        }
        else if (d >= gw.system.audio_rangeMax)
        {
            m_audioPlayer.volumeRate = 0f;
        }
        else
        {
            m_audioPlayer.volumeRate = 1.0f - (d - gw.system.audio_rangeMin) / (gw.system.audio_rangeMax - gw.system.audio_rangeMin);
        }
    }

    /// <summary>
    /// The write order must match binary_load exactly: type name, cId, faceId, faceAgeType, x
    /// scale, x, y, home layer, subclass data, then pack data.
    /// </summary>
    public void binary_save(BinaryWriter bw)
    {
        bw.Write(this.GetType().Name);
        bw.Write(cId);
        bw.Write(faceId);
        bw.Write(faceAgeType);
        var t = this.transform;
        bw.Write(t.localScale.x);
        bw.Write(t.position.x);
        bw.Write(t.position.y);
        bw.Write(m_layer);
        binary_onSave(bw);

        goodsPack.binary_save(bw);
    }

    /// <summary>
    /// The leading string is read into name. The saved x scale multiplies the current scale rather
    /// than replacing it, so a prefab at 1 with a saved -1 ends at -1. The saved layer becomes the
    /// position's z.
    /// </summary>
    public void binary_load(BinaryReader br)
    {
        name = br.ReadString();
        cId = br.ReadInt32();
        faceId = br.ReadInt32();
        faceAgeType = br.ReadInt32();
        var t = this.transform;
        var scale = t.localScale;
        scale.x *= br.ReadSingle();
        t.localScale = scale;
        var pos = new Vector3();
        pos.x = br.ReadSingle();
        pos.y = br.ReadSingle();
        pos.z = br.ReadSingle();
        t.position = pos;
        binary_onLoad(br);

        goodsPack.binary_load(br);
    }

    /// <summary>
    /// Direction is stored as right for a positive x scale and left otherwise, and z is the home
    /// layer; the pack is written after the character element closes, so it is a sibling, not a
    /// child.
    /// </summary>
    public void xml_save(XmlTextWriter xWrite)
    {
        xWrite.WriteStartElement(this.GetType().Name);
        xWrite.WriteAttributeString("name", name);
        xWrite.WriteAttributeString("id", cId.ToString());
        xWrite.WriteAttributeString("faceId", faceId.ToString());
        xWrite.WriteAttributeString("faceAgeType", faceAgeType.ToString());
        var t = this.transform;
        xWrite.WriteAttributeString("direction",t.localScale.x>0?"right":"left");
        xWrite.WriteAttributeString("x", "" + t.position.x);
        xWrite.WriteAttributeString("y", "" + t.position.y);
        xWrite.WriteAttributeString("z", "" + m_layer);
        xml_onSave(xWrite);
        xWrite.WriteEndElement();

        goodsPack.xml_save(xWrite);
    }
    /// <summary>
    /// Reads attributes from the reader's current element, and direction multiplies the existing x
    /// scale by 1 or -1; pack data is then read from the same reader.
    /// </summary>
    public void xml_load(XmlReader xReader)
    {
        name = xReader.GetAttribute("name");
        cId = Convert.ToInt32(xReader.GetAttribute("id"));
        faceId = Convert.ToInt32(xReader.GetAttribute("faceId"));
        faceAgeType = Convert.ToInt32(xReader.GetAttribute("faceAgeType"));
        var t = transform;
        var scale = t.localScale;
        scale.x *= (xReader.GetAttribute("direction") == "right"?1:-1);
        t.localScale = scale;
        var pos = new Vector3();
        pos.x = Convert.ToSingle(xReader.GetAttribute("x"));
        pos.y = Convert.ToSingle(xReader.GetAttribute("y"));
        pos.z = Convert.ToSingle(xReader.GetAttribute("z"));
        t.position = pos;
        xml_onLoad(xReader);

        goodsPack.xml_load(xReader);
    }
    virtual protected void xml_onSave(XmlTextWriter xWrite)
    {
    }
    virtual protected void xml_onLoad(XmlReader xReader)
    {
    }

    virtual protected void binary_onSave(BinaryWriter bw)
    {
    }
    virtual protected void binary_onLoad(BinaryReader br)
    {
    }

    /// <summary>
    /// Satisfies the pack-owner interface with the component's own transform.
    /// </summary>
    Transform IGoodsPackOwner.transform
    {
        get
        {
            return base.transform;
        }
    }

    /// <summary>
    /// Names a goods by class and index plus an action class; immediatelyMoveTo(ImmediatelyActData)
    /// forwards all three.
    /// </summary>
    public class ImmediatelyActData
	{
		public int goodsClass;
		public int goodsIndex;
		public int actionClassId;
		public ImmediatelyActData(int goodsClassId,int goodsIdx,int actClassId)
		{
			goodsClass = goodsClassId;
			goodsIndex = goodsIdx;
			actionClassId = actClassId;
		}
	}
    /// <summary>
    /// Bit values for the poles tested by checkMBTIMask; new hides an inherited member of the same
    /// name.
    /// </summary>
    public new enum type { E = 0x1, I = 0x2, N = 0x4, S = 0x8, F = 0x10, T = 0x20, P = 0x40, J = 0x80 }
    /// <summary>
    /// Four axis scores whose signs checkMBTIMask reads: above 0 means E, S, T or J, otherwise I,
    /// N, F or P.
    /// </summary>
    public class MBTI_Data 
    {
        public float IE;
        public float SN;
        public float FT;
        public float PJ;
        public MBTI_Data(float ie,float sn,float ft,float pj)
        {
            IE = ie;
            SN = sn;
            FT = ft;
            PJ = pj;
        }
    }
}
