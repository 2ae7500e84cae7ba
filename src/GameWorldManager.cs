/*
 * Runs the game world as a Unity singleton: it turns real frame time into game time and passes
 * each step to characters, scenes, events, the shop, lighting and music. GameTime keeps one
 * seconds counter from which year, season, day, hour and minute are derived. Each clock update
 * compares those fields before and after the step, fires change events and calls back through the
 * static instance on a season change, so Awake must have run first. init wires the managers and
 * logic index nodes before update is driven. The rest prices items, formats durations, tests time
 * windows and exposes named conditions and a function to the logic system through static
 * dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameLogic;

public class GameWorldManager : MonoBehaviour,ILogicObject
{
	#region Config
	/// <summary>
	/// Serializable, so these values come from the Unity inspector; update and the helpers below
	/// read them on every step.
	/// </summary>
	[System.Serializable]
	public class SystemConfig
	{
		public bool pause = false;
		/// <summary>
		/// Raised by pauseGame and lowered by resumeGame; update halts while it is above zero or
		/// while pause is set, so the two calls must be paired.
		/// </summary>
		public int pauseCount = 0;

		//時間流逝比
		public float ratio_gameTimeToReal = 60;//一分間 == x秒
		/// <summary>
		/// Copied into GameTime on every update through setDayToSeasonRatio; it sets how many
		/// 86400-second days make a season, so changing it mid-game changes how the same counter
		/// splits into year, season and day.
		/// </summary>
		public int ratio_dayToSeason = 1;//一天 == x季
		/// <summary>
		/// Scales the real delta for animation, and above 1 it also switches the clock multiplier
		/// to gameSpeedUpUnit; the NAME_COND_UseSpeedUpBtn condition is true exactly when this is
		/// above 1.
		/// </summary>
		public float rate_gameTime = 1;//倍率

		//角色
		public bool     player_ActLock = false;
		public bool     player_changeSceneLock = false;
		public float    react_actSayChance = 30;//執行技能後 有說話的機率%
		public float    react_actCycleSayChance = 2;//每循環技能 可能說話的機率%
		public float    changeSceneCostTime = 1800;//當主角換場後 距離上次切換時間

		public int   character2ndFaceAge = 12;
		public float characterTalkDist = 3f;//說話距離上限			
		public float characterTalkSpeed = 0.15f;//文字顯示速率(秒/字)
		public float characterTalkMinTime = 0.5f;//最短顯示時間

		//音效
		public float audio_rangeMin = 4f;//黃金區塊開始
		public float audio_rangeMax = 8f;//無衰減
		public float audio_fadeOutTime =   0.5f;
		public float audio_BgmVolume = 1;//1=100%
		public float audio_SoundEffectVolume = 1;//1=100%

		//UI/玩家操作		
		public float ui_zoomRate = 1;
		public bool  ui_newGameGuide = true;
		public bool  ui_speedUpBottom = false;//快轉按鈕要鎖住

		//相機操作倍率
		public float horizon_zoomRate = 1;//縮放比

		//物品
		public float goods_actGroupAngle = 160;//技能排列角度
		public float goods_actGroupRadius = 300;//技能排列半徑
		public float goods_actGroupSpacing = 130;//技能排列間距

		private bool _speedUpLock = false;
		public bool speedUpLock
		{
			get{return _speedUpLock;}
			// Locking resets rate_gameTime to 1, so an active fast-forward drops back to normal
			// speed; unlocking leaves the rate as it is.
			set
			{
				_speedUpLock = value;
				if(_speedUpLock)
					rate_gameTime = 1;
			}
		}

		//遊戲時間相關
		public float  gameInitTime = 19080;//land初始的遊戲時間
		/// <summary>
		/// Used in place of ratio_gameTimeToReal whenever rate_gameTime is above 1; the rate itself
		/// has already been applied to the real delta by then.
		/// </summary>
		public float  gameSpeedUpUnit = 60;//每按一次遊戲快轉的倍率
		public float  gameTimeMinSpeedUp = 10;//遊戲時間允許的最低倍率
		public float  gameTimeMaxSpeedUp = 60;//遊戲時間允許的最高倍率
		public uint  gameAnimMinSpeedUp = 5;//動畫的最低播放速度
		public uint  gameAnimMaxSpeedUp = 10;//動畫的最高播放速度
		/// <summary>
		/// Peak intensity of the daylight curve built in _outdoorLightValue.
		/// </summary>
		public float maxLightValue = 0.85f;//光照控制
	}	
	#endregion
	
	#region GameTime
	[System.Serializable]
	public class GameTime
	{
		/// <summary>
		/// Called by _onMinuteChanged when the clock passes its minuteKey, a minute of the day in
		/// 0..1439 used directly as an index into _listeners; onTime receives the whole minute
		/// delta of that step, not 1.
		/// </summary>
		public interface IGameTimeListener
		{	
			int minuteKey { get; } //註冊時使用
			bool newGameActivate { get; } //開始遊戲後就註冊
			void onTime(int addMinute);
		}

		public delegate void onYearChanged(int addYear);
		public delegate void onSeasonChanged(int addSeason);
		public delegate void onDayChanged(int addDay);
		public delegate void onHourChanged(int addHour);
		public delegate void onMinuteChanged(int addMinute);	
		
		/// <summary>
		/// Each fires at most once per update with the total change of its unit in that step, which
		/// can be more than 1 after a large jump.
		/// </summary>
		private event onMinuteChanged _onMinuteChangedEvent;
		private event onHourChanged _onHourChangedEvent;
		private event onDayChanged _onDayChangedEvent;
		private event onSeasonChanged _onSeasonChangedEvent;
		private event onYearChanged _onYearChangedEvent;

		/// <summary>
		/// Registration and release use delegate += and -=; releasing a handler never added does
		/// nothing, and a handler added twice fires twice.
		/// </summary>
		public void registerMinuteChangedEvent(GameWorldManager.GameTime.onMinuteChanged minute) {_onMinuteChangedEvent += minute;}
		public void registerHourChangedEvent(GameWorldManager.GameTime.onHourChanged hour) {_onHourChangedEvent += hour;}
		public void registerDayChangedEvent(GameWorldManager.GameTime.onDayChanged day) {_onDayChangedEvent += day;}
		public void registerSeasonChangedEvent(GameWorldManager.GameTime.onSeasonChanged season) {_onSeasonChangedEvent += season;}
		public void registerYearChangedEvent(GameWorldManager.GameTime.onYearChanged year) {_onYearChangedEvent += year;}

		public void releaseMinuteChangedEvent(GameWorldManager.GameTime.onMinuteChanged minute) {_onMinuteChangedEvent -= minute;}
		public void releaseHourChangedEvent(GameWorldManager.GameTime.onHourChanged hour) {_onHourChangedEvent -= hour;}
		public void releaseDayChangedEvent(GameWorldManager.GameTime.onDayChanged day) {_onDayChangedEvent -= day;}
		public void releaseSeasonChangedEvent(GameWorldManager.GameTime.onSeasonChanged season) {_onSeasonChangedEvent -= season;}
		public void releaseYearChangedEvent(GameWorldManager.GameTime.onYearChanged year) {_onYearChangedEvent -= year;}

		#region GameTime data		
		/// <summary>
		/// Total game seconds since the clock origin; every sub-time property is derived from it
		/// and every setter moves it through update so that events fire.
		/// </summary>
		double         _secTimer = 0;
		int            _yearBuffer = 0;
		int            _seasonBuffer = 0;
		//一天對應x季
		int            _ratio_dayToSeason = 1;	
		/// <summary>
		/// One bucket per minute of a day (60 * 24 = 1440), created lazily by addListener and
		/// dropped by onGameEnded.
		/// </summary>
		List<IGameTimeListener>[] _listeners = new List<IGameTimeListener>[60 * 24];//每分鐘24小時有一個堆
		#endregion

		#region get sub-time value
		public int year
		{
			// A year is four seasons of _ratio_dayToSeason days of 86400 seconds each, so 345600
			// seconds when the ratio is 1.
			get{return (int)(_secTimer / (86400 * _ratio_dayToSeason * 4));}
			set
			{
				// Each setter takes the difference from the current value and advances the clock
				// by that many units, unclamped; minute += 90 moves time 5400 seconds forward and
				// fires the hour and minute events.
				int ofs = value - year;
				if(ofs == 0) return;
				update(ofs * 86400 * _ratio_dayToSeason * 4);
			}
		}
		public int season
		{
			get{return (int)(_secTimer / (86400 * _ratio_dayToSeason)) % 4;}
			set
			{
				int ofs = value - season;
				if(ofs == 0) return;
				update(ofs * 86400 * _ratio_dayToSeason);
			}
		}
		public int day
		{
			// Day within the current season, from 0 to _ratio_dayToSeason - 1, so it is always 0
			// when the ratio is 1.
			get{return (int)(_secTimer / (86400)) % _ratio_dayToSeason;}
			set
			{
				int ofs = value - day;
				if(ofs == 0) return;
				update(ofs * 86400);
			}
		}
		public int hour			
		{
			get{return (int)(_secTimer / (3600)) % 24;}
			set
			{
				int ofs = value - hour;
				if(ofs == 0) return;
				update(ofs * 3600);
			}
		}
		public int minute
		{
			get{return (int)(_secTimer / (60)) % 60;}
			set
			{
				int ofs = value - minute;
				if(ofs == 0) return;
				update(ofs * 60);
			}
		}
		public int second
		{
			get{return (int)_secTimer % 60;}
			set
			{
				int ofs = value - second;
				if(ofs == 0) return;
				update(ofs);
			}
		}
		#endregion

		public void addListener(IGameTimeListener lis)
		{
			// minuteKey indexes the array with no bounds check, and a listener can be added more
			// than once; only the full clear in onGameEnded removes listeners.
			if(_listeners[lis.minuteKey] == null)
				_listeners[lis.minuteKey] = new List<IGameTimeListener>();

			_listeners[lis.minuteKey].Add(lis);
		}

		public void update(float deltaTime)
		{			
			int year = this.year;
			int season = this.season;			
			int day = this.day;
			int hour = this.hour;
			int minute = this.minute;
			int sec = 0;
			
			// The old field values were captured above, before the counter moves, so the
			// differences below compare old against new.
			_secTimer += deltaTime;

			#region comp change			
			bool yearChanged = false;
			bool seasonChanged = false;
			
			int v_year = 0;
			int v_season = 0;
			int v_day = 0;
			int v_hour = 0;
			int v_minute = 0;
			
			int v_new_year = this.year;
			int v_new_season = this.season;
			int v_new_day = this.day;
			int v_new_hour = this.hour;
			int v_new_minute = this.minute;
			
			// Differences cascade downward: once a larger unit grew, sec holds that count and each
			// smaller delta is carried * unitsPerLarger + new - old. With ratio 1, going from year
			// 0 season 3 23:59 to year 1 season 0 00:01 gives year 1, season 1*4+0-3 = 1, day 1,
			// hour 1*24+0-23 = 1, minute 1*60+1-59 = 2.
			if(year != v_new_year)
			{
				yearChanged = true;
				
				v_year = sec = v_new_year - year;
				_yearBuffer += v_year;
			}
			
			// Carrying happens only while the count is positive; otherwise each unit reports just
			// its own field difference.
			if(sec > 0 || season != v_new_season)
			{
				seasonChanged = true;
				
				int tSec = sec > 0 ? sec * 4 + v_new_season - season : v_new_season - season;
				sec = tSec;
				v_season = tSec;
				_seasonBuffer += v_season;
			}
			
			if(sec > 0 || day != v_new_day)
			{
				int tSec = sec > 0 ? sec * _ratio_dayToSeason + v_new_day - day : v_new_day - day;
				sec = tSec;
				v_day = tSec;
			}
			
			if(sec > 0 || hour != v_new_hour)
			{
				int tSec = sec > 0 ? sec * 24 + v_new_hour - hour : v_new_hour - hour;
				sec = tSec;
				v_hour = tSec;
			}
			
			if(sec > 0 || minute != v_new_minute)
			{
				int tSec = sec > 0 ? sec * 60 + v_new_minute - minute : v_new_minute - minute;
				sec = tSec;
				v_minute = tSec;			
			}			
			#endregion
			
			#region event invoke
			//-----------------------------------------------------------------	
			if(seasonChanged)
			{
				// A positive year change always sets seasonChanged because the carried count is
				// positive; the year event fires before the season event, and the singleton's
				// onSeasonYearChanged runs whether or not the year changed.
				if(yearChanged)
				{
					if(_onYearChangedEvent != null)
						_onYearChangedEvent(v_year);

					GameWorldManager.instance.onSeasonYearChanged(true);
				}
				else
				{
					GameWorldManager.instance.onSeasonYearChanged(false);
				}

				if(_onSeasonChangedEvent != null)
					_onSeasonChangedEvent(v_season);
			}
			
			if(v_day != 0 && _onDayChangedEvent != null)
				_onDayChangedEvent(v_day);
			
			if(v_hour != 0 && _onHourChangedEvent != null)
				_onHourChangedEvent(v_hour);
			
			if(v_minute != 0)
			{
				// The per-minute listener walk runs before the minute event, and both receive the
				// total minute delta.
				_onMinuteChanged(v_new_hour, v_new_minute, v_minute);

				if(_onMinuteChangedEvent != null)
					_onMinuteChangedEvent(v_minute);
			}
			//-----------------------------------------------------------------
			#endregion
		}

		public void reset(double secTimer = 0)
		{
			// Replaces the counter without going through update, so no change events or listeners
			// fire for the jump.
			_secTimer = 0;
			_secTimer += secTimer;
		}

		public void setDayToSeasonRatio(int r)
		{
			_ratio_dayToSeason = r;
		}

		public void onGameStart(bool isNewGame)
		{}

		public void onGameEnded()
		{
			// Clears and drops every minute bucket, so listeners must be added again through
			// addListener for the next game.
			for(int i = 0; i < _listeners.Length; ++i)
			{
				if(_listeners[i] != null)
					_listeners[i].Clear();

				_listeners[i] = null;
			}
		}

		private void _onMinuteChanged(int newHour, int newMinute, int addMinute)
		{
			// The walk starts one minute after the previous time of day, so the minute just left
			// is not run again and the new minute is included.
			var firstRunMinute = newHour * 60 + newMinute - addMinute + 1;//初始化分鐘, 需要後退一格

			// A negative start wraps to the previous day: a new time of 00:01 with addMinute 3
			// gives -1, which wraps to 1439, and the loop visits 1439, 0 and 1, that is 23:59,
			// 00:00 and 00:01.
			if(firstRunMinute < 0)
			{
				var abs = -firstRunMinute % _listeners.Length;
				firstRunMinute = _listeners.Length - abs;
			}

			for(int i = 0; i < addMinute; ++i)
			{
				var hourMinute = firstRunMinute + i;
				// On reaching 1440 the index wraps to 0, and the base shifts by -i so the later
				// steps continue from 1, 2 and so on; a step longer than a day therefore visits
				// the same minutes again.
				if(hourMinute == _listeners.Length)
				{
					hourMinute = 0;
					firstRunMinute = -i;//repeat..
				}

				var list = _listeners[hourMinute];
				if(list != null)
					foreach(var lis in list)
						lis.onTime(addMinute);
			}
		}
	}
	#endregion
	
	#region Game time action data
	/// <summary>
	/// Nestable pause: each call needs a matching resumeGame, because update resumes only when the
	/// count is back to zero.
	/// </summary>
	public void pauseGame()
	{
		system.pauseCount++;
	}
	
	public void resumeGame()
	{
		system.pauseCount--;
	}
	#endregion

	#region System configs
	/// <summary>
	/// Keys of the condition and function dictionaries built in the static constructor, which are
	/// looked up by these exact strings.
	/// </summary>
	public const string NAME_COND_YearInRange          = "年范围内";
	public const string NAME_COND_YearOutRange         = "年范围外";
	public const string NAME_COND_SeasonSelect         = "季节";
	public const string NAME_COND_TimeInRange          = "时间范围内";
	public const string NAME_COND_TimeOutRange         = "时间范围外";
	public const string NAME_COND_UseSpeedUpBtn        = "使用加速按钮";
	public const string NAME_FUNC_AddMinute            = "增加分钟";

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one that GameTime.update calls back on
	/// season changes.
	/// </summary>
	private static GameWorldManager m_instance = null;//global

	public SystemConfig       system;
	public GameTime           gameTime;	
	public GameSceneManager   sceneManager;
	public GameCharacterManager     characterManager;
	public GameEventManager   eventManager;
	public ShopCommodityManager shopManager;
	public Light 			  worldLight;
	
	private Player            m_player;	
	private int m_oldYear;
	
	private float   m_gameTimeSecTimer;//控制遊戲時間
	/// <summary>
	/// Game seconds of the latest step, stored by onGameTimeUpdate; inTimeRange looks back over it.
	/// </summary>
	private float   m_gameDeltaTime;
	
	private GameAside m_timeChangeAside;
	private bool m_needUpdateTimeChangedAside;

	private AudioPlayer m_lightAudio;

	private bool m_sceneMakerMode = false;

	/// <summary>
	/// While above zero, update returns early and game time stops; closeTimeAside lowers it.
	/// </summary>
	private int m_gameAsideCount = 0;
	public int gameAsideCount {
		get{return m_gameAsideCount;}
		set{m_gameAsideCount = value;}
	}

	public float mainLightValue{get{ return sceneManager.currentScene.lightManager.currentMainLightValue;}}
	public float worldLightValue{get{ return worldLight.intensity;}}

	public List<ItemData> allItems{get{return m_allItems;}}
	private List<ItemData> m_allItems; 

	/// <summary>
	/// Buy-price multipliers keyed by item level, filled in the constructor.
	/// </summary>
	private Dictionary<int, float> PriceList;

	public bool SceneMakerMode //編輯地圖模式
	{
		get{return m_sceneMakerMode;}
		set{m_sceneMakerMode = value;}
	}
	#endregion
	
	#region 系統
	public static GameWorldManager instance
	{
		get
		{
			return m_instance;
		}
	}
	
	public Player player
	{
		get
		{
			return m_player;
		}
	}

	public float gameDeltaTime
	{
		get{return m_gameDeltaTime;}
	}

	public GameWorldManager()
		: base()
	{
		eventManager = new GameEventManager();

		m_allItems = new List<ItemData>();

		//init price
		Dictionary<int, float> priceList = new Dictionary<int, float>();//0 base
		// Levels -10..-1 and 1..10 get multipliers; level 0 and anything outside that range have
		// no entry, so getItemBuyCost returns the base cost unchanged for them.
		priceList.Add(-10, 0.2f);
		priceList.Add(-9, 0.28f);
		priceList.Add(-8, 0.36f);
		priceList.Add(-7, 0.44f);
		priceList.Add(-6, 0.52f);
		priceList.Add(-5, 0.6f);
		priceList.Add(-4, 0.68f);
		priceList.Add(-3, 0.76f);
		priceList.Add(-2, 0.84f);
		priceList.Add(-1, 0.92f);
		priceList.Add(1, 1.1f);
		priceList.Add(2, 1.3f);
		priceList.Add(3, 1.6f);
		priceList.Add(4, 2.0f);
		priceList.Add(5, 2.5f);
		priceList.Add(6, 3.1f);
		priceList.Add(7, 3.8f);
		priceList.Add(8, 4.6f);
		priceList.Add(9, 5.5f);
		priceList.Add(10, 6.5f);
		PriceList = priceList;
	}

	void Awake()
	{
		// Set here so that code running later in Start or update finds the instance; the
		// MainLightAudioPlayer child must exist or the lookup throws.
		m_instance = this;
		m_lightAudio = transform.FindChild("MainLightAudioPlayer").GetComponent<AudioPlayer>();
	}
	
	void Start()
	{}
	
	/// <summary>
	/// Runs every frame even while time is paused, so a change to the sound effect volume applies
	/// at once.
	/// </summary>
	void Update()
	{
		//聲音音量
		m_lightAudio.volumeSystemRate = system.audio_SoundEffectVolume;
	}
	
	/// <summary>
	/// Returns false and stops if scene data fails to load or the Player child has no Player
	/// component, leaving later steps such as index-node registration undone; scene data and the
	/// shop hook are skipped in scene maker mode.
	/// </summary>
	public bool init()
	{
		//load scene
		if(!m_sceneMakerMode)
		{
			//do init
			if(!sceneManager.loadData())
			{
				Debug.LogError("Not found GameScene Data!!!");
				return false;
			}

			shopManager = ShopCommodityManager.instance;
			// From here on the shop receives every hour change of the clock.
			gameTime.registerHourChangedEvent(shopManager.onHourChanged);
		}
			
		//init player
		m_player = transform.FindChild("Player").GetComponent<Player>();
		if(m_player == null)//not found player
		{
			Debug.LogError("Not found player!!!");
			return false;
		}
		m_player.attributeDict = AttributeObject.CreateByConfig(DataPathManager.logicData + "attribute.dat");

		//init list
		characterManager.init(this, m_player);
		// After each scene change, _onGameSceneChanged lets characterManager turn off characters
		// that are not in the new scene.
		sceneManager.registerSceneEvent(_beforeGameSceneChange, _onGameSceneChanged);

		//clear
		characterManager.setActive(false);

		#region IndexNode
		// The player, the world, the scene manager and the event manager become children of the
		// logic root, so their conditions and functions can be reached through the index tree.
		IndexNode<ILogicObject> rootNode = LogicManager.instance.root;

		var node = m_player.createIndexNode();
		node.setParent(rootNode);

		node = createIndexNode();
		node.setParent(rootNode);

		node = sceneManager.createIndexNode();
		node.setParent(rootNode);

		node = eventManager.createIndexNode();
		node.setParent(rootNode);
		#endregion

		return true;
	}

	/// <summary>
	/// The real deltaTime is split three ways: characters get it times rate_gameTime, the clock
	/// gets that times ratio_gameTimeToReal (or gameSpeedUpUnit when the rate is above 1), and the
	/// shop gets it unscaled. With deltaTime 0.02 and rate 1 the clock moves 1.2 game seconds; with
	/// rate 3 it moves 0.02*3*60 = 3.6.
	/// </summary>
	public void update(float deltaTime)
	{
		// Applied before the pause check, so the ratio follows the config even while time is
		// stopped.
		gameTime.setDayToSeasonRatio(system.ratio_dayToSeason);

		if(system.pauseCount > 0 || system.pause || m_gameAsideCount > 0 || eventManager.onEvent)
			return;

		var rate = system.rate_gameTime;
		var animDeltaTime = deltaTime * rate;
		var gameSpeedUp = rate > 1 ? system.gameSpeedUpUnit : system.ratio_gameTimeToReal;
		var gameDeltaTime = animDeltaTime * gameSpeedUp;

		//更新角色
		characterManager.update(animDeltaTime);

		//遊戲時間系統經過時間
		onGameTimeUpdate(gameDeltaTime);

		shopManager.onUpdate(deltaTime);
	}

	/// <summary>
	/// Order matters: the clock advances first and fires its events, then scene, characters, events
	/// and shop get the same delta, and light and music read the new time last. Calling it directly
	/// advances time without the pause checks that update makes.
	/// </summary>
	public void onGameTimeUpdate(float gameDeltaTime) //遊戲時間的時間推進用這模擬
	{
		m_gameDeltaTime = gameDeltaTime;

		gameTime.update(gameDeltaTime);
		sceneManager.currentScene.update(gameDeltaTime);
		sceneManager.onGameTimeUpdate(gameDeltaTime);
		characterManager.onGameTimeUpdate(gameDeltaTime);
		eventManager.update(gameDeltaTime);
		shopManager.onGameTimeUpdate(gameDeltaTime);

		_updateLight();
		_updateBgm();
	}

	public void onSeasonYearChanged(bool yearChanged) //季節置換時
	{
		m_needUpdateTimeChangedAside = true;
		m_timeChangeAside = PrefabFactory.instance.create<GameAside>(DataPathManager.resPrefabLoadPath + "Aside/TimeUpdateAside");

		//設定季節aside
		string[] seasons = {"春","夏","秋","冬"};
		// Slot 0 holds the season name indexed by gameTime.season and slot 1 an empty line; slots
		// 2 and 3 are cleared and filled only on a year change, with the player's age and, if
		// TBL_HumanAgeRate has a row for that age, its AsideText.
		m_timeChangeAside.setText(0, 0, seasons[gameTime.season]);

		//設定年龄aside
		string str = String.Empty;
		m_timeChangeAside.setText(0, 1, str);

		m_timeChangeAside.setText(0, 2, string.Empty);
		m_timeChangeAside.setText(0, 3, string.Empty);

		if(yearChanged)
		{
			m_timeChangeAside.setText(0, 2, "你" + player.info.Age.value + "岁了");
			var tbls = TableDataManager<TBL_HumanAgeRate>.instance.getTbls(0);

			TBL_HumanAgeRate tbl;
			if(tbls.TryGetValue((int)player.info.Age.value, out tbl))
				m_timeChangeAside.setText(0, 3, tbl.AsideText);
		}

		m_timeChangeAside.start();
	}

	public void closeTimeAside()
	{
		// Lowers gameAsideCount only while an aside is held, so a second call does nothing.
		if(m_timeChangeAside != null)
		{
			m_timeChangeAside.destroy();
			m_timeChangeAside = null;
			gameAsideCount--;
		}
	}
	
	/// <summary>
	/// Unlocks fast-forward, sets the clock to gameInitTime seconds without firing time events,
	/// then rerolls the player and NPC data.
	/// </summary>
	public void resetGameData()
	{
		system.speedUpLock = false;

		#region GameTime init
		gameTime.reset(system.gameInitTime);
		#endregion
		
		_resetPlayerInfo();
		_resetNpcInfo();
	}

	public void _beforeGameSceneChange()
	{}

	public void onGameStart(bool isNewGame)//遊戲開始(isNewGame, 不為新遊戲時, gameData是可信資料)
	{
		sceneManager.onGameStart(isNewGame);
		characterManager.onGameStart(isNewGame);
		eventManager.onGameStart(isNewGame);
		gameTime.onGameStart(isNewGame);
		shopManager.onGameStart(isNewGame);
	}

	public void onGameEnded() //遊戲結束
	{
		// Ending the clock first drops all minute listeners before the other managers end.
		gameTime.onGameEnded();
		eventManager.onGameEnded();
		characterManager.onGameEnded();
		sceneManager.onGameEnded();
	}

	public void _onGameSceneChanged()
	{
		//過場後 不存在的角色將被關閉
		characterManager.onGameSceneChanged(sceneManager.currentScene);
	}

	/// <summary>
	/// noLevel items sell at 70% of their buy cost, and other items go through the level table. A
	/// result of 0.05 or less becomes 0 and one between 0.05 and 0.1 becomes 0.1, then the value is
	/// rounded to one decimal. For example, a buy cost of 1.0 at uLevel 4 sells for 1.0*0.2 = 0.2.
	/// </summary>
	public float getItemSellCost(ItemGoods ig)
	{
		double origin = 0;

		if(ig.itemData.noLevel)
		{
			origin = getItemBuyCost(ig) * 0.7;
		}
		else
		{
			origin = getItemSellCost(getItemBuyCost(ig), ig.uLevel);
		}

		if(origin < 0.1)
		{
			if(origin > 0.05)
			{
				origin = 0.1;
			}
			else
			{
				origin = 0;
			}
		}

		return (float)Math.Round(origin, 1);
	}

	/// <summary>
	/// The level-priced base is scaled by remaining durability (a percent, floored at 0.1) and by
	/// the remaining lifetime fraction (floored at 0.1). If only one of them differs from 1 it
	/// scales alone; if both do, they blend by sellDurabilityToTimeRate. Example: origin 20,
	/// durability 50%, lifetime 0.8 and rate 0.6 give 0.5*0.6*20 + 0.8*0.4*20 = 12.4.
	/// </summary>
	public float getItemBuyCost(ItemGoods ig)
	{
		double origin = getItemBuyCost(ig.itemData.cost, ig.extCost, ig.uLevel);

		double durab = 1;
		if(ig.itemData.durable)
		{
			durab = ig.durabilityRate * 0.01f;
			if(durab < 0.1f)
				durab = 0.1f;
		}

		double time = 1;
		if(ig.itemData.lifeTime > 0)
		{
			time = ig.lifeTime / ig.itemData.lifeTime;
			if(time < 0.1f)
				time = 0.1f;
		}

		float cost = 0;
		if(durab == 1)
		{
			cost = (float)Math.Round(time * origin, 1);
		}
		else if(time == 1)
		{
			cost = (float)Math.Round(durab * origin, 1);
		}
		else
		{
			cost = (float)Math.Round(durab * ig.itemData.sellDurabilityToTimeRate * origin + time * (1 - ig.itemData.sellDurabilityToTimeRate) * origin, 1);
		}

		return cost;
	}

	/// <summary>
	/// Negative levels sell at 8%. Other levels are halved by integer division, so 0-1 pay 9%, 2-3
	/// 10%, 4-5 20%, 6-7 30%, 8-9 50% and 10-11 70%; level 12 and above match no case and return
	/// the cost unchanged.
	/// </summary>
	public double getItemSellCost(double cost, int lv)
	{
		//負價值物品
		if(lv < 0)
			return cost * 0.08;

		lv /= 2;

		switch(lv)
		{
		case 0: cost *= 0.09f; break;
		case 1: cost *= 0.1f; break;
		case 2: cost *= 0.2f; break;
		case 3: cost *= 0.3f; break;
		case 4: cost *= 0.5f; break;
		case 5: cost *= 0.7f; break;
		}

		return cost;
	}

	/// <summary>
	/// Rounds to one decimal only when the level has a multiplier: base 10 at level 3 returns 16.0,
	/// and at level 0 it returns 10 as given.
	/// </summary>
	public double getItemBuyCost(double baseCost, double extCost, int lv)
	{
		if(PriceList.ContainsKey(lv))
			return Math.Round (baseCost * PriceList[lv], 1);
		else
			return baseCost;
	}

	/// <summary>
	/// Shows at most the two largest nonzero units among year, day, hour and minute, with a year
	/// fixed at 5760 minutes (four 1440-minute days). For example, 90061 seconds is 1501 minutes
	/// and gives 1天1时, dropping the last minute. Less than a minute gives &lt;1分, with a leading
	/// minus for negative input.
	/// </summary>
	public string getTimeRemainingTextShort(double sec)
	{
		int count = 0;
		string text = string.Empty;

		if(sec < 0)
		{
			sec *= -1;
			text += "-";
		}

		int min = (int)(sec / 60);

		int year = min / 5760;		
		min %= 5760;
		if(count < 2 && year > 0)
		{
			text += (year.ToString() + "年");
			++count;
		}

		int day = min / 1440;
		min %= 1440;
		if(count < 2 && day > 0)
		{
			text += (day.ToString() + "天");
			++count;
		}

		int hour = min / 60;
		min %= 60;
		if(count < 2 && hour > 0)
		{
			text += (hour.ToString() + "时");
			++count;
		}

		if(count < 2 && min > 0)
		{
			text += (min.ToString() + "分");
			++count;
		}

		if(count < 2 && text == string.Empty)
		{
			text = "<1分";
			++count;
		}
		else if(count < 2 && text == "-")
		{
			text = "-<1分";
			++count;
		}

		return text;
	}

	/// <summary>
	/// Uses the same units as the short form but lists every nonzero unit, so 90061 seconds gives
	/// 1天1时1分; the seconds left below a minute are dropped.
	/// </summary>
	public string getTimeRemainingText(double sec)
	{
		string text = string.Empty;

		if(sec < 0)
		{
			sec *= -1;
			text += "-";
		}

		int min = (int)(sec / 60);
		
		int year = min / 5760;		
		min %= 5760;
		if(year > 0)
		{
			text += (year.ToString() + "年");
		}
		
		int day = min / 1440;
		min %= 1440;
		if(day > 0)
		{
			text += (day.ToString() + "天");
		}
		
		int hour = min / 60;
		min %= 60;
		if(hour > 0)
		{
			text += (hour.ToString() + "时");
		}
		
		if(min > 0)
		{
			text += (min.ToString() + "分");
		}

		if(text == string.Empty)
		{
			text = "<1分";
		}
		else if(text == "-")
		{
			text = "-<1分";
		}

		return text;
	}

	/// <summary>
	/// Tests whether the last game step touched the window: the step spans [now - gameDeltaTime,
	/// now] in seconds of the day, and any overlap with [from, to] counts, so a fast step that
	/// jumps over the whole window still returns true. The seconds of the current minute are
	/// ignored.
	/// </summary>
	public bool inTimeRange(int fromHour, int fromMinute, int toHour, int toMinute)
	{
		double tm = gameTime.hour * 3600 + gameTime.minute * 60;
		double fm = fromHour * 3600 + fromMinute * 60;
		double tom = toHour * 3600 + toMinute * 60;

		// Overnight window such as 19:00 to 07:00: the end moves to 31:00, and a current time at
		// or before 07:00 moves forward a day as well, so 02:00 becomes 26:00 and falls inside.
		if(tom < fm)//跨日
		{
			if(tm <= tom) //小於等於 遞增值
			{
				tm += 24 * 3600;
			}

			tom += 24 * 3600;
		}

		double last = tm - gameDeltaTime; //上一次的時間戳

		//是否進入時間區間
		if(fm >= last && fm <= tm)
			return true;

		if(tom >= last && tom <= tm)
			return true;			

		if(last >= fm && last <= tom)
			return true;

		if(tm >= fm && tm <= tom)
			return true;

		return false;
	}

	/// <summary>
	/// True when the target minute lies in (now - addMinute, now], checked within the current hour
	/// only. Example: at 08:05 with addMinute 3, a target of 08:03 passes (3 &gt; 2 and 3 &lt; 5)
	/// and 08:02 does not.
	/// </summary>
	public bool onTime(int addMinute, int hour, int minute)
	{
		if(gameTime.hour != hour)
			return false;

		if(gameTime.minute == minute)
			return true;

		if(minute < gameTime.minute && minute > gameTime.minute - addMinute)
			return true;

		return false;
	}

	/// <summary>
	/// 檢查此時間點是否進入
	/// </summary>
	/// <param name="tp">時間checker.</param>
	/// <param name="addMinute">要檢查的區間(當前時間-addMinute)</param>
	public bool onTime(TimePoint tp, int addMinute)
	{
		// An age or season of -1 means any; otherwise the player's truncated age and the current
		// season must match before the minute test.
		if(tp.age > -1 && (int)m_player.info.Age.value != tp.age)
			return false;

		if(tp.season > -1 && gameTime.season != tp.season)
			return false;
	
		return onTime(addMinute, tp.hour, tp.minute);
	}

	/// <summary>
	/// Tests a given time in minutes rather than the clock, inclusive at both ends, with the same
	/// overnight shift and no lookback over the last step.
	/// </summary>
	public bool inTimeRange(int fromHour, int fromMinute, int toHour, int toMinute, int hour, int minute)
	{
		int m = hour * 60 + minute;
		int from = fromHour * 60 + fromMinute;
		int to = toHour * 60 + toMinute;

		//跨日時修正
		if(to < from)
		{
			if(m <= to) //小於等於 遞增值
				m += 24 * 60;
			
			to += 24 * 60;
		}

		if(m < from || m > to)
			return false;

		return true;
	}

	private void _updateBgm()
	{
		// Picks track 1 from 19:00 to 07:00 and track 0 otherwise, and runs after every game-time
		// step.
		if(inTimeRange(19, 0, 7, 0))
			MainGame.instance.playAudio(1);
		else
			MainGame.instance.playAudio(0);
	}

	private void _updateLight()
	{
		// Outside 04:00 to 21:00 the world light is off.
		if(inTimeRange(4, 0, 21, 0))
		{
			worldLight.intensity = _outdoorLightValue(4, 21);
		}
		else
		{
			worldLight.intensity = 0;
		}
	}

	private float _outdoorLightValue(float from, float to)
	{
		// The hours since from, as a fraction of the span, map onto half a sine wave: at 12:30, m
		// = 8.5 of 17 gives sin(π/2) times maxLightValue, which is 0.85 with the field's initial
		// value, while 04:00 and 21:00 give 0.
		float m = gameTime.hour - from + gameTime.minute / 60f;

		float lv = (m / (to - from));

		return Mathf.Sin(lv * Mathf.PI) * system.maxLightValue;
	}

	public void playLightAudio()
	{
		m_lightAudio.playAudio(0, false);
	}

	public void onGameDataLoaded()
	{
		m_oldYear = this.gameTime.year;
	}
	#endregion

	#region 初始值
	void _resetPlayerInfo()
	{		
		m_player.resetInfo();//人物本身
		
		//人物數值
		m_player.cId = 1;
		m_player.faceAgeType = 0;//初始化角色為小孩
		m_player.initAttributes();

		//家庭關係
		m_player.info.HomeRelationship.value = UnityEngine.Random.Range(0, 101);
		// Random.Range with int arguments excludes the upper bound, so this value and the
		// relationship value above fall in 0..100; the salary grade then picks one of two home
		// scenes from the low, middle or high pair.
		m_player.info.HomeSalary.value = UnityEngine.Random.Range(0, 101);
		int homeSceneIndex = 0;
		if(m_player.info.HomeSalary.grade <= (int)Function.HomeSalaryClassFamily.Low)
		{				
			List<int> ls = new List<int>();
			ls.Add(1001); ls.Add(1004);
			homeSceneIndex = Func.ReturnOneNum<int>(ls);
		}
		else if(m_player.info.HomeSalary.grade <= (int)Function.HomeSalaryClassFamily.Middle)
		{
			List<int> ls = new List<int>();
			ls.Add(1002); ls.Add(1005);
			homeSceneIndex = Func.ReturnOneNum<int>(ls);
		}
		else
		{
			List<int> ls = new List<int>();
			ls.Add(1003); ls.Add(1006);
			homeSceneIndex = Func.ReturnOneNum<int>(ls);
		}

		// The chosen home is recorded, added to the player's scene list and applied before the
		// Home scene is looked up with the player.
		m_player.subInfo.homeId = homeSceneIndex;
		m_player.subInfo.sceneList.Add(homeSceneIndex);

		m_player.changeHome(m_player.subInfo.homeId);

		//設置起始地圖為家裡
		sceneManager.defaultScene = sceneManager.findScene(GameSceneManager.SceneType.Home, m_player).name;//啟動遊戲時 直接加載完全 后面在切換場景 避免黑屏
	}
	
	void _resetNpcInfo()
	{
		foreach(var npc in characterManager.npcList)
		{
			npc.resetInfo();

			npc.info.IE = Func.RandomNumberExclusiveZero(100);
			npc.info.SN = Func.RandomNumberExclusiveZero(100);
			npc.info.FT = Func.RandomNumberExclusiveZero(100);
			npc.info.PJ = Func.RandomNumberExclusiveZero(100);
		}
	}
	#endregion
	
	#region Public function
	/// <summary>
	/// 取得類型
	/// </summary>
	/// <value>
	/// 類型
	/// </value>
	public string titleName{get {return "世界";}}
	
	public IndexNode<ILogicObject> createIndexNode()
	{
		return new IndexNode<ILogicObject>(titleName, this);
	}
	#endregion
	#region ILogicObject

	public Dictionary<string, ConditionData> conditionDict { get { return _condDict; } }
	public Dictionary<string, FunctionData> functionDict { get { return _funcDict; } }
	/// <summary>
	/// Static, so every instance shares one set of conditions and functions; each lambda casts its
	/// target to GameWorldManager.
	/// </summary>
	public static Dictionary<string, ConditionData> _condDict;//條件
	public static Dictionary<string, FunctionData> _funcDict;//函式


	static GameWorldManager()
	{
		// Built once per type. The year conditions compare gameTime.year inclusively against
		// valueList[0] and valueList[1], the season condition checks a mask through inSeason, the
		// time conditions pass four values to the current-time inTimeRange, and the speed-up
		// condition reads rate_gameTime.
		_condDict = new Dictionary<string, ConditionData>();
		{
			//範圍內 - 世界年
			var nm = NAME_COND_YearInRange;
			_condDict.Add(nm,
			               new ConditionData(
				nm, ValueArgs.Type.UIntRange,
				new List<ArgsInputType>{ArgsInputType.UIntRange},
				new ConditionData.Condition( 
				                            (target, args)=> 
				                            {                             
				int value = (target as GameWorldManager).gameTime.year;

				return (value >= args.valueList[0] && value <= args.valueList[1]);
			})));
		}
		{
			//範圍外 - 世界年
			var nm = NAME_COND_YearOutRange;
			_condDict.Add(nm, 
			               new ConditionData(
				nm, ValueArgs.Type.UIntRange,
				new List<ArgsInputType>{ArgsInputType.UIntRange},
				new ConditionData.Condition( 
				                            (target, args)=> 
				                            {                             
				int value = (target as GameWorldManager).gameTime.year;
				
				return (value < args.valueList[0] || value > args.valueList[1]);
			})));
		}
		{
			//範圍內 - 世界季節
			var nm = NAME_COND_SeasonSelect;
			_condDict.Add(nm, 
			               new ConditionData(
				nm, ValueArgs.Type.MaskValue,
				new List<ArgsInputType>{ArgsInputType.Season},
				new ConditionData.Condition( 
				                            (target, args)=> 
				                            {                             
				return (target as GameWorldManager).inSeason(args.index);
			}), "[0]季", true));
		}
		{
			//範圍內 - 世界時間
			var nm = NAME_COND_TimeInRange;
			_condDict.Add(nm,
			               new ConditionData(
				nm, ValueArgs.Type.UIntRange,
				new List<ArgsInputType>{ArgsInputType.TimeRange},
				new ConditionData.Condition( 
				                            (target, args)=> 
				                            {                             
				return (target as GameWorldManager).inTimeRange((int)args.valueList[0], (int)args.valueList[1], (int)args.valueList[2], (int)args.valueList[3]);
			})));
		}
		{
			//範圍外 - 世界時間
			var nm = NAME_COND_TimeOutRange;
			_condDict.Add(nm, 
			               new ConditionData(
				nm, ValueArgs.Type.UIntRange,
				new List<ArgsInputType>{ArgsInputType.TimeRange},
				new ConditionData.Condition( 
				                            (target, args)=> 
				                            {                             
				return !(target as GameWorldManager).inTimeRange((int)args.valueList[0], (int)args.valueList[1], (int)args.valueList[2], (int)args.valueList[3]);
			})));
		}
		{
			//使用快轉按鈕
			var nm = NAME_COND_UseSpeedUpBtn;
			_condDict.Add(nm, 
			               new ConditionData(
				nm, ValueArgs.Type.Null,
				new List<ArgsInputType>(),
				new ConditionData.Condition( 
				                            (target, args)=> 
				                            {                             
				return (target as GameWorldManager).system.rate_gameTime > 1;
			}), NAME_COND_UseSpeedUpBtn, true
			               ));
		}

		_funcDict = new Dictionary<string, FunctionData>();
		{
			//增加遊戲時間(分鐘)
			var nm = NAME_FUNC_AddMinute;
			// Goes through the minute setter, so the clock moves by that many minutes and every
			// change event and minute listener fires along the way; it always reports success.
			_funcDict.Add(nm, 
			               new FunctionData(
				nm, ValueArgs.Type.Int,
				new List<ArgsInputType>{ArgsInputType.Int},
				new FunctionData.Function( 
				                            (target, args, count, buf)=> 
				                            {                             
				(target as GameWorldManager).gameTime.minute += (int)args.value;
				return true;
			}), "时间流逝[0]分钟", false));
		}
	}
	
	/// <summary>
	/// 判斷季節(用mask判斷)
	/// </summary>
	/// <returns><c>true</c>, if in season was  the query. <c>false</c> if not season was.</returns>
	/// <param name="maskValue">Type value.</param>
	public bool inSeason(int maskValue)
	{
		// A zero mask accepts any season; otherwise the current season's GameSeason flag must be
		// in the mask, and a season outside 0..3 returns false.
		if(maskValue == 0)
			return true;

		switch (gameTime.season)
		{
		case 0: return Func.IsSomeValueInMask(maskValue, (int)GameSeason.Spring);
		case 1: return Func.IsSomeValueInMask(maskValue, (int)GameSeason.Summer);
		case 2: return Func.IsSomeValueInMask(maskValue, (int)GameSeason.Autumn);
		case 3: return Func.IsSomeValueInMask(maskValue, (int)GameSeason.Winter);
		}

		return false;
	}
	#endregion
}
