/*
 * Central Unity component that starts the game, runs it each frame and saves, loads and reports
 * it. On startup it loads the data tables and initializes the world, settings and logic subsystems
 * in a fixed order. Every frame it counts down the loading screen, toggles the settings panel on
 * Cancel, and turns the player's age or survival value into an end-of-game flag that is handled on
 * a later frame. Saves go to data.sav as indented XML with a check tag appended and every byte
 * inverted, and a validated copy of the previous save is kept in dataBk.sav. m_tempDatas,
 * m_gameLogData and m_endFlag are shared by these paths; endGame and the log methods expect
 * m_gameLogData to have been set by createNewData or xml_loadGameData.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Xml.Serialization;
using GameLogic;

//---------------------------------------------------------------------------
// class MainGame
//---------------------------------------------------------------------------
public class MainGame : StageManager
{
    /// <summary>
    /// Per-scene bag of object values keyed by object name. xml_saveGameData writes each value with
    /// XmlSerializer together with its type's FullName, so a value must be
    /// XmlSerializer-serializable and its type must be resolvable again by Type.GetType for it to
    /// load back.
    /// </summary>
    public class TempData
    {
        public TempData() { }

        public Dictionary<string, System.Object> datas = new Dictionary<string, System.Object>();
    }

    public enum Language
    {
        Chinese,
        English,
        Null
    }

    public enum VersionType
    {
        Debug,
        Demo,
    }

    public delegate void onGameDataLoaded();


    //---------
    //- vars
    //---------

    private int                         m_endFlag;

    /// <summary>
    /// Scene name to that scene's TempData. createNewData rebuilds it from every scene,
    /// xml_loadGameData refills it from the save file, and loadGameData hands each entry back to
    /// its scene.
    /// </summary>
    private Dictionary<string, TempData> m_tempDatas = new Dictionary<string, TempData>();

    private string                      m_basePath = "Prefabs/Scenes/";

    private bool                        m_isLoadSaveData;
    /// <summary>
    /// True only after loadGameData has finished with every scene restored; createNewData sets it
    /// back to false.
    /// </summary>
    public bool isLoadSaveData
    {
        get { return m_isLoadSaveData; }
    }

    /// <summary>
    /// Set in Awake, so the instance getter returns the scene's component once Awake has run.
    /// </summary>
    private static MainGame m_instance;

    public GameAside startupAside;

    public GameAside endAside;

    public GameAside deathAside;

    /// <summary>
    /// When false, startGame skips the startup aside for new games and never mutes the audio.
    /// </summary>
    public bool OnOffTextList;

    public string versionNum;

    public string versionDate;

    /// <summary>
    /// Identifier for the current run. createNewData builds it from the device id and a timestamp,
    /// and xml_loadGameData takes it from the save file's dataId attribute.
    /// </summary>
    private string m_saveDataId = string.Empty;

    private AudioPlayer m_audioPlayer;

    private Camera m_mainCamera;

    public GameObject uiLoadingFrame;

    public Language language = Language.Chinese;

    public VersionType versionType = VersionType.Debug;

    private GameWorldManager m_worldManager;

    private GameLogData m_gameLogData;

    public override string sName
    {
        get { return "MainGame"; }
    }

    private GameSetting m_setting;

    /// <summary>
    /// Camera half-height (y) and half-width (x) in world units, as used by revisePosWithCamera.
    /// setMainCameraScale recomputes it from the orthographic size and the pixel aspect ratio.
    /// </summary>
    private Vector2 m_camSize;

    public Vector2 camSize
    {
        get { return m_camSize; }
    }

    public AudioPlayer audioPlayer
    {
        get { return m_audioPlayer; }
    }

    private event onGameDataLoaded _onGameDataLoadedEvent;

    /// <summary>
    /// Adds the handler to the multicast event; registering the same delegate twice adds it twice.
    /// </summary>
    public void registerOnGameDataLoadedEvent(onGameDataLoaded del)
    {
        _onGameDataLoadedEvent += del;
    }


    /// <summary>
    /// Joins the version type name, "_v", versionNum, "_" and versionDate; with versionType Demo
    /// and versionNum "0.9" it begins "Demo_v0.9_".
    /// </summary>
    public string versionText
    {
        get { return versionType.ToString() + "_v" + versionNum + "_" + versionDate; }
    }

    public GameSetting gameSetting
    {
        get { return m_setting; }
    }

    /// <summary>
    /// Volumes captured in startGame before the startup aside mutes the audio; _onNewGameAsideEnded
    /// writes them back when the aside ends.
    /// </summary>
    private float m_defaultSoundVolume;

    private float m_defaultEffectVolume;

    //---------
    //- funcs
    //---------

    void Awake()
    {
        // Turns off Unity's logger, so the Debug.Log, LogError and LogException calls in this
        // class give no output unless logging is turned on again elsewhere.
        Debug.logger.logEnabled = false;

        m_instance = this;

        // The AudioPlayer must sit on the same GameObject; _onUpdate and playAudio use it without
        // a null check.
        m_audioPlayer = this.GetComponent<AudioPlayer>();
        DataPathManager.init();
    }


    void Start()
    {
        // Runs the inherited init from Start, after every Awake has stored the instance and the
        // audio player.
        init();
    }

    void Update()
    {
        this.update(Time.deltaTime);
    }

    public static MainGame instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new MainGame();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// Looks the component up with GetComponent on every access instead of caching it.
    /// </summary>
    public TouchEventManager touchEventManager
    {
        get { return this.GetComponent<TouchEventManager>(); }
    }

    //---------
    //- init
    //---------

    bool _initCh()
    {
        return true;
    }

    bool _initEn()
    {
        return true;
    }

    /// <summary>
    /// With scale 1 on a 1920x1080 view, orthographicSize becomes 5.4, camSize.y is 5.4 and
    /// camSize.x is 5.4 * 1920 / 1080 = 9.6. The camera is re-clamped around the player only while
    /// a scene is current.
    /// </summary>
    public void setMainCameraScale(float scale)
    {
        m_mainCamera.orthographicSize = 5.4f * scale;
        m_camSize.y = m_mainCamera.orthographicSize;
        float v = (float)m_mainCamera.pixelWidth / (float)m_mainCamera.pixelHeight;
        m_camSize.x = m_camSize.y * v;
        GameScene curScene = m_worldManager.sceneManager.currentScene;
        if (curScene != null)
        {
            // Moves the camera so that it stays inside the current scene's bounds at the new size.
            m_mainCamera.transform.position = revisePosWithCamera(m_worldManager.player.transform.position);
        }
    }

    public void setNewGameGuideEnabled(bool enabled)
    {
        m_setting.uiToggleGameGuide.isOn = enabled;
        m_setting.onGameGuideChanged();
    }


    /// <summary>
    /// Clamps a target position so the camera's view, using camSize as half-extents, stays inside
    /// the current scene. It returns Vector3.zero when no scene is current.
    /// </summary>
    public Vector3 revisePosWithCamera(Vector3 p)
    {
        GameScene curScene = m_worldManager.sceneManager.currentScene;
        if (curScene == null)
        {
            return Vector3.zero;
        }
        // Scene edges come from the scene's center offset and its full size, so a scene with
        // offset x 0 and size x 20 spans -10 to 10.
        float sceneFaceUp = curScene.offset.y + curScene.size.y * 0.5f;
        float sceneFaceDown = curScene.offset.y - curScene.size.y * 0.5f;
        float sceneFaceRight = curScene.offset.x + curScene.size.x * 0.5f;
        float sceneFaceLeft = curScene.offset.x - curScene.size.x * 0.5f;


        // Starts from the main camera's position so that only x and y change and the camera keeps
        // its z depth.
        Vector3 newPos = Camera.main.transform.position;
        newPos.x = p.x;
        newPos.y = p.y;
        if ((newPos.x + camSize.x) > sceneFaceRight)
        {
            newPos.x = sceneFaceRight - camSize.x;
        }
        // With the edges -10 and 10 and camSize.x 9.6, a target x of 5 is pulled back to 10 - 9.6
        // = 0.4 by the right check. If a scene is narrower than the view, this left check runs
        // last and wins.
        if ((newPos.x - camSize.x) < sceneFaceLeft)
        {
            newPos.x = sceneFaceLeft + camSize.x;
        }
        if ((newPos.y + camSize.y) > sceneFaceUp)
        {
            newPos.y = sceneFaceUp - camSize.y;
        }
        if ((newPos.y - camSize.y) < sceneFaceDown)
        {
            newPos.y = sceneFaceDown + camSize.y;
        }

        return newPos;
    }

    /// <summary>
    /// Each step below runs in order, and a false return stops initialization at the first failure
    /// with the later steps left undone. The tables load first, then the camera, logic manager,
    /// world manager, settings panel, factories and per-type method data. The logic dictionaries
    /// are loaded and built last.
    /// </summary>
    protected override bool _onInit()
    {
        // table
        TableDataManager<TBL_Action>.instance.load(DataPathManager.tbls + "Action.tbl", Language.Null);
        // Adds a leave-scene action that is not read from the table file. Its ClassId equals its
        // ActionId.
        TBL_Action acd = new TBL_Action();
        acd.Name = "离开";
        acd.ActionId = (int)ActionId.LeaveScene;
        acd.ClassId = acd.ActionId;
        // Stored in table 0 under its action id, so it replaces any row loaded from Action.tbl
        // with the same id.
        TableDataManager<TBL_Action>.instance.getTbls(0)[acd.ActionId] = acd;

        TableDataManager<TBL_AttributeFunction>.instance.load(DataPathManager.tbls + "AttributeFunction.tbl", Language.Null);
        TableDataManager<TBL_ConditionFunction>.instance.load(DataPathManager.tbls + "ConditionFunction.tbl", Language.Null);
        TableDataManager<TBL_HumanAgeRate>.instance.load(DataPathManager.tbls + "HumanAgeRate.tbl", Language.Null);
        TableDataManager<TBL_Reaction>.instance.load(DataPathManager.tbls + "ReAction.tbl", Language.Null);

        TableDataManager<TBL_Npc>.instance.load(DataPathManager.tbls + "Npc.tbl", Language.Null);
        TableDataManager<TBL_AutoMotion>.instance.load(DataPathManager.tbls + "NpcAi.tbl", Language.Null);
        TableDataManager<TBL_Skill>.instance.load(DataPathManager.tbls + "Skill.tbl", Language.Null);
        TableDataManager<TBL_ZealReaction>.instance.load(DataPathManager.tbls + "ZealReAction.tbl", Language.Null);
        TableDataManager<TBL_ZealRevise>.instance.load(DataPathManager.tbls + "ZealRevise.tbl", Language.Null);
        TableDataManager<TBL_Shop>.instance.load(DataPathManager.tbls + "Shop.tbl", Language.Null);
        TableDataManager<TBL_Class_ItemMake>.instance.load(DataPathManager.tbls + "Class_ItemMake.tbl", Language.Null);
        TableDataManager<TBL_Class_Event>.instance.load(DataPathManager.tbls + "Class_Event.tbl", Language.Null);

        PrefabFactory.instance.init();

        m_mainCamera = Camera.main;
        Vector2 camPos = new Vector2();
        camPos.x = m_mainCamera.pixelWidth;
        camPos.y = m_mainCamera.pixelHeight;
        // ScreenToWorldPoint of the screen's pixel size gives the world position of the top-right
        // screen corner. This value stays in m_camSize until setMainCameraScale recomputes it.
        m_camSize = m_mainCamera.ScreenToWorldPoint(camPos);

        LogicManager lManager = LogicManager.instance;
        lManager.init();
        lManager.loadLobjMethodEx(Application.streamingAssetsPath + "/Config/LobjMethodEx.cfg");

        // The GameWorldManager must be on this object or one of its children; without it,
        // initialization fails before any of the world, settings or factory setup below.
        m_worldManager = this.GetComponentInChildren<GameWorldManager>();
        if (m_worldManager == null)
        {
            Debug.LogError("Not found GameWorldManager!!!");
            return false;
        }
        if (!m_worldManager.init()) return false;
        m_setting = PrefabFactory.instance.create<GameSetting>(DataPathManager.resPrefabLoadPath + "Modules/GameSetting");
        if (m_setting == null)
        {
            return false;
        }
        m_setting.init();

        GameWorld.init();
        FeatureFactory.instance.init();
        BuffFactory.instance.init();
        ItemFactory.instance.init();
        ItemMakeClassManager.instance.init();
        GameItemFormulaManager.instance.init();

        // Hands the logic variable dictionary from GameWorld.Logic to the expression calculator,
        // so this runs after GameWorld.init.
        ExpressionCalculator.setVarObjDict(GameWorld.Logic.logicVariateDist);
        ZealTblDataManager.instance.init();
        m_worldManager.shopManager.init();
        m_worldManager.eventManager.init();
        GameObjectiveFactory.instance.init();

        // Registers the condition and function lists for each logic type. It reads
        // GameWorld.Player's attributes, so it runs after GameWorld.init and the factories.
        _loadLogicObjData();

        // The dictionaries are loaded and the method data is built only after the logic types
        // above have been registered.
        lManager.loadDicts(DataPathManager.dict);
        lManager.buildMethodDatas();

        return true;
    }

    protected override void _onRelease()
    {
    }

    private bool m_loadFrameCloseFlag;

    private int m_loadFrameCount;

    /// <summary>
    /// Per-frame work: the loading-frame countdown, the settings toggle, the music volume and the
    /// end-of-game checks.
    /// </summary>
    protected override void _onUpdate(float deltaTime)
    {
        // closeLoadingFrame sets the counter to 60, so the loading frame stays visible for 60 more
        // updates before it is hidden.
        if (m_loadFrameCloseFlag)
        {
            m_loadFrameCount -= 1;
            if (m_loadFrameCount <= 0)
            {
                m_loadFrameCloseFlag = false;
                this.uiLoadingFrame.SetActive(false);
            }
        }

        // The Cancel button toggles the settings panel open or closed.
        if (Input.GetButtonDown("Cancel"))
        {
            if (m_setting.opened)
            {
                m_setting.close();
            }
            else
            {
                m_setting.open();
            }
        }
        // Copies the system BGM volume into the audio player every frame, so changes to the system
        // value take effect on the next update.
        m_audioPlayer.volumeSystemRate = m_worldManager.system.audio_BgmVolume;

        // m_endFlag is 0 while playing, 1 when survival has reached zero (death) and 2 when age
        // has reached 12. A flag set on one frame is handled on the next, where endGame gets
        // isDead true only for flag 1.
        if (m_endFlag > 0)
        {
            this.endGame(m_endFlag == 1);
        }
        else if (m_currentStage is GameSceneStage)
        {
            // Survival is checked after age, so when age is 12 or more and survival is 0 or less
            // on the same frame, the flag ends as 1 and death wins.
            if (m_worldManager.player.info.Age.value >= 12)
            {
                m_endFlag = 2;
            }
            if (m_worldManager.player.info.Survival.value <= 0)
            {
                m_endFlag = 1;
            }
        }

    }

    /// <summary>
    /// On every change to the player's age, refreshes the game log with the new age truncated to an
    /// int.
    /// </summary>
    private void _onPlayerAgeChanged(double add)
    {
        _updateGameLogData((int)m_worldManager.player.info.Age.value);
    }

    private void _onPlayerSurvivalChanged(double add)
    {
    }

    protected override void _onPause()
    {
    }

    protected override void _onResume()
    {
    }

    protected override void _onQuit()
    {
    }

    /// <summary>
    /// Must stay paired with _releasePlayerNotify: startGame subscribes, and endGame and
    /// endGameDead unsubscribe, so that handlers do not pile up across runs.
    /// </summary>
    private void _registerPlayerNotify()
    {
        m_worldManager.player.info.Age.onValueChangedEvent += _onPlayerAgeChanged;
        m_worldManager.player.info.Survival.onValueChangedEvent += _onPlayerSurvivalChanged;
    }

    private void _releasePlayerNotify()
    {
        m_worldManager.player.info.Age.onValueChangedEvent -= _onPlayerAgeChanged;
        m_worldManager.player.info.Survival.onValueChangedEvent -= _onPlayerSurvivalChanged;
    }

    //功能区:

    public void startGame(bool isLoad = false)
    {
        // The current volumes are saved before the startup aside may mute them, so
        // _onNewGameAsideEnded can put them back.
        m_defaultSoundVolume = m_worldManager.system.audio_BgmVolume;
        m_defaultEffectVolume = m_worldManager.system.audio_SoundEffectVolume;
        m_setting.reset();
        this.changeStage("GameSceneStage");
        // Only a new game with OnOffTextList set shows the startup aside. The audio is muted only
        // when the aside was actually created, and it is restored by the aside's end event.
        if (!isLoad&&OnOffTextList)
        {
            GameAside aside = this.createAside(this.startupAside);
            if (aside != null)
            {
                aside.registerAsideEvent(_onNewGameAsideEnded);
                m_worldManager.system.audio_BgmVolume = 0.0f;
                m_worldManager.system.audio_SoundEffectVolume = 0.0f;
            }
        }
        // Tells the world manager whether this is a new game (true) or a loaded one (false).
        m_worldManager.onGameStart(!isLoad);
        this._registerPlayerNotify();
        // Starts the 60-update countdown that hides the loading frame.
        closeLoadingFrame();

    }

    /// <summary>
    /// Ends the run with the death aside or the end aside. It needs m_gameLogData to be set,
    /// because it writes the final state into it.
    /// </summary>
    public void endGame(bool isDead = false)
    {
        // Clears the flag first so that _onUpdate does not call endGame again on the next frame.
        m_endFlag = 0;

        this._releasePlayerNotify();

        m_worldManager.closeTimeAside();

        this.createAside(isDead ? deathAside : endAside);

        // Deletes the save file so an ended run cannot be continued; haveGameData returns false
        // afterwards.
        clearGameData();

        m_worldManager.onGameEnded();

        // The final state is recorded before the stage change, and the log is sent after it.
        m_gameLogData.gameDataState = isDead ? GameLogData.GameDataState.End_Dead : GameLogData.GameDataState.End;

        this.changeStage("GameStartupStage");

        this.sendGameLogData();
    }

    /// <summary>
    /// Death ending with a cause string. It follows the same steps as endGame but instantiates
    /// deathAside directly as a GameAsideDeath so it can set the cause.
    /// </summary>
    public void endGameDead(string cause)
    {
        m_endFlag = 0;
        this._releasePlayerNotify();
        m_worldManager.closeTimeAside();

        GameAsideDeath aside = GameObject.Instantiate(deathAside) as GameAsideDeath;
        aside.start();
        aside.setCause(cause);

        clearGameData();

        m_worldManager.onGameEnded();

        this.changeStage("GameStartupStage");

        m_gameLogData.gameDataState = GameLogData.GameDataState.End_Dead;
        this.sendGameLogData();
    }

    /// <summary>
    /// Saves and returns to the startup stage. It does nothing while that stage is already current,
    /// so no save is written from the menu.
    /// </summary>
    public void exit()
    {
        if (m_currentStage.sName == "GameStartupStage")
        {
            return;
        }

        // Saves before onGameEnded so the save holds the state as it was during play.
        xml_saveGameData();

        m_worldManager.onGameEnded();

        this.changeStage("GameStartupStage");
    }

    /// <summary>
    /// Builds an aside from the GameAside prefab and starts it. When curtain data is given, it
    /// replaces the prefab's curtain list; otherwise the prefab's own list is used.
    /// </summary>
    public void createAside(GameAside.AsideCurtainData[] asideCurtainDatas = null, GameAside.onAsideEndedDelegate del = null)
    {
        GameAside aside = PrefabFactory.instance.create<GameAside>(DataPathManager.resPrefabLoadPath + "GameElement/GameAside");
        if (asideCurtainDatas != null)
        {
            aside.asideCurtainDataList.Clear();
            aside.asideCurtainDataList.AddRange(asideCurtainDatas);
        }
        if (del != null)
        {
            aside.registerAsideEvent(del);
        }
        aside.start();
    }

    /// <summary>
    /// Instantiates a copy of the given aside and starts it. It returns null without creating
    /// anything when the template is null, which startGame checks before muting audio.
    /// </summary>
    public GameAside createAside(GameAside aside)
    {
        if (aside == null)
        {
            return null;
        }
        GameAside a = GameObject.Instantiate<GameAside>(aside);
        a.start();
        return a;
    }

    public bool playAudio(int idx)
    {
        return m_audioPlayer.playAudio(idx,false, m_worldManager.system.audio_fadeOutTime);
    }

    public void stopAudio()
    {
        m_audioPlayer.stopAudio();
    }

    /// <summary>
    /// True only when data.sav exists and is not empty. An empty file left over counts as no save.
    /// </summary>
    public bool haveGameData()
    {
        string filename = DataPathManager.saveData + "data.sav";

        if (!File.Exists(filename))
        {
            return false;
        }

        FileStream fs = new FileStream(filename, FileMode.OpenOrCreate);
        bool flag = fs.Length > 0;
        fs.Close();
        fs.Dispose();
        return flag;
    }

    /// <summary>
    /// Truncates data.sav to zero length and then deletes it. It does nothing when the file is
    /// missing, and dataBk.sav is left in place.
    /// </summary>
    public void clearGameData()
    {
        string filename = DataPathManager.saveData + "data.sav";

        if (!File.Exists(filename))
        {
            return;
        }

        FileStream fs = new FileStream(filename, FileMode.OpenOrCreate);
        fs.SetLength(0);
        fs.Close();
        fs.Dispose();
        File.Delete(filename);
    }

    /// <summary>
    /// Resets state for a new run: clears the end flag, marks the game as not loaded, rebuilds
    /// every scene's TempData and starts a fresh game log under a new id.
    /// </summary>
    public void createNewData()
    {
        m_endFlag = 0;

        m_isLoadSaveData = false;

        m_tempDatas.Clear();
        // Each scene fills its own new TempData under its name, so every scene has an entry for
        // xml_saveGameData to write.
        foreach (var sc in m_worldManager.sceneManager.scenes.Values)
        {
            m_tempDatas[sc.name] = new TempData();
            sc.buildTempData(m_tempDatas[sc.name]);
        }

        // The id is the device's unique identifier, an underscore, and a 12-digit yyMMddHHmmss
        // timestamp of local time.
        m_saveDataId = SystemInfo.deviceUniqueIdentifier + "_" + DateTime.Now.ToString("yyMMddHHmmss");


        m_gameLogData = new GameLogData(m_saveDataId);

        Debug.Log("Create New GameData.");
    }

    /// <summary>
    /// Shows the loading frame and cancels any pending close countdown, so a close started earlier
    /// cannot hide it.
    /// </summary>
    public void openLoadingFrame()
    {
        m_loadFrameCloseFlag = false;
        this.uiLoadingFrame.SetActive(true);
    }

    public void closeLoadingFrame()
    {
        m_loadFrameCloseFlag = true;
        this.m_loadFrameCount = 60;
    }


    /// <summary>
    /// End handler of the startup aside; it puts back the volumes that startGame saved before
    /// muting.
    /// </summary>
    private void _onNewGameAsideEnded()
    {
        m_worldManager.system.audio_BgmVolume = m_defaultSoundVolume;
        m_worldManager.system.audio_SoundEffectVolume = m_defaultEffectVolume;
    }

    /// <summary>
    /// Reads the save file and then gives each scene its TempData. A scene without an entry makes
    /// it return false, by which time earlier scenes, the player, the NPCs and the time have
    /// already been loaded.
    /// </summary>
    public bool loadGameData()
    {
        if (!xml_loadGameData())
        {
            Debug.Log("Load GameData Failed!");
            return false;
        }
        foreach (var sc in m_worldManager.sceneManager.scenes.Values)
        {
            if (m_tempDatas.ContainsKey(sc.name))
            {
                sc.loadTempData(m_tempDatas[sc.name]);
            }
            else
            {
                Debug.Log("Bad Gamedata! :" + sc.name);
                return false;
            }
        }
        // Set only after every scene has loaded, just before the world manager is told the data is
        // loaded.
        m_isLoadSaveData = true;

        Debug.Log("Load GameData.");

        m_worldManager.onGameDataLoaded();
        return true;
    }
    /// <summary>
    /// Writes the current run to data.sav. It does nothing without a game log or a current scene,
    /// so it is harmless from the menu or on quit before any game has started.
    /// </summary>
    public void xml_saveGameData()
    {
        if (m_gameLogData == null || m_worldManager.sceneManager.currentScene == null)
        {
            return;
        }
        string filename = DataPathManager.saveData + "data.sav";
        string filenameBk = DataPathManager.saveData + "dataBk.sav";
        
        // A data.sav that still passes its tag check is inverted again and copied to dataBk.sav
        // before being replaced. A damaged or missing data.sav leaves the old backup untouched.
        byte[] bytes = _loadGameDataBytes(filename);
        if (bytes != null)
        {
            FileStream fsb = new FileStream(filenameBk, FileMode.OpenOrCreate);
            fsb.SetLength(0);
            // Stored inverted as data.sav is, the form _loadGameDataBytes reads back.
            for (int i = 0; i < bytes.Length; i++) bytes[i] = (byte)(255 - bytes[i]);
            fsb.Write(bytes, 0, bytes.Length);
            fsb.Close();
        }
         
        // The XML is built in memory first, so data.sav is only opened for writing once the whole
        // document exists.
        MemoryStream ms = new MemoryStream();

        XmlTextWriter xWrite = new XmlTextWriter(ms, null);
        xWrite.Formatting = Formatting.Indented;
        xWrite.WriteStartElement("GameData");

        xWrite.WriteAttributeString("dataId", m_gameLogData.id);
        xWrite.WriteAttributeString("currentScene", m_worldManager.sceneManager.currentScene.name);
        xWrite.WriteAttributeString("year", m_worldManager.gameTime.year.ToString());
        xWrite.WriteAttributeString("season", m_worldManager.gameTime.season.ToString());
        xWrite.WriteAttributeString("day", m_worldManager.gameTime.day.ToString());
        xWrite.WriteAttributeString("hour", m_worldManager.gameTime.hour.ToString());
        xWrite.WriteAttributeString("minute", m_worldManager.gameTime.minute.ToString());
        xWrite.WriteAttributeString("second", m_worldManager.gameTime.second.ToString());

        // Element order is root attributes, Player, each Npc, one Scene per TempData entry with
        // its Object children, Shop, and then Event; xml_loadGameData reads each of these names by
        // the same element names.
        m_worldManager.player.xml_save(xWrite);

        foreach (Npc npc in m_worldManager.characterManager.npcList)
        {
            npc.xml_save(xWrite);
        }

        foreach (string key in m_tempDatas.Keys)
        {
            TempData tempData = m_tempDatas[key];

            xWrite.WriteStartElement("Scene");
            xWrite.WriteAttributeString("name", key);

            // Looks the scene up by the TempData key, which is the scene name used in
            // createNewData and in loading.
            m_worldManager.sceneManager.findSceneByObjName(key).xml_save(xWrite);

            foreach (string objName in tempData.datas.Keys)
            {
                xWrite.WriteStartElement("Object");

                xml_saveObj(xWrite, tempData.datas[objName], objName);

                xWrite.WriteEndElement();
            }

            xWrite.WriteEndElement();
        }

        xWrite.WriteStartElement("Shop");
        m_worldManager.shopManager.xml_save(xWrite);
        xWrite.WriteEndElement();

        xWrite.WriteStartElement("Event");
        m_worldManager.eventManager.xml_save(xWrite);
        xWrite.WriteEndElement();

        xWrite.WriteEndElement();

        xWrite.Flush();
        bytes = ms.ToArray();
        xWrite.Close();
        ms.Close();

        FileStream fs = new FileStream(filename, FileMode.Create);

        // Appends the "DataOk" tag and then inverts every byte, so an XML '<' (60) is stored as
        // 195. _loadGameDataBytes inverts again and checks the tag.
        bytes = Func.writeBinaryExtStr(bytes, "DataOk");
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(255 - bytes[i]);
        }
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();

        // Writes the game log cache after the save, so loading can pick it up again with
        // _loadGameLogData.
        _saveGameLogData(DataPathManager.saveCacheData + "xxx.glog");
    }

    /// <summary>
    /// Returns the file's bytes with the inversion undone, or null when the file is missing. With
    /// checkData, it also returns null unless the tag read back is "DataOk", which is how a damaged
    /// or half-written save is rejected.
    /// </summary>
    private byte[] _loadGameDataBytes(string filename, bool checkData = true)
    {
        if (!File.Exists(filename))
        {
            return null;
        }
        FileStream fs = new FileStream(filename, FileMode.Open);
        byte[] bytes = new byte[fs.Length];
        fs.Read(bytes, 0, bytes.Length);
        fs.Close();
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(255 - bytes[i]);
        }
        // With checkData false, the bytes are returned even when the tag does not match.
        if (checkData)
        {
            string tag = Func.readBinaryExtStr(bytes);
            if (tag == "DataOk")
            {
                return bytes;
            }
            else return null;
        }
        else
        {
            return bytes;
        }
    }

    /// <summary>
    /// Loads data.sav, falling back to dataBk.sav when the main file is missing or fails its tag
    /// check. It returns false when neither is usable, when an unknown element is found, or when
    /// any exception is thrown during reading.
    /// </summary>
    public bool xml_loadGameData()
    {
        string filename = DataPathManager.saveData + "data.sav";
        string filenameBk = DataPathManager.saveData + "dataBk.sav";
        
        // The backup is read only when the main file gives null, never in addition to it.
        byte[] bytes = _loadGameDataBytes(filename);
        if(bytes == null)
        {
            bytes = _loadGameDataBytes(filenameBk);
            if (bytes == null)
            {
                return false;
            }
        }
        // The reader takes the XML alone, without the check tag that writeBinaryExtStr appended.
        MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length - 8 - System.Text.Encoding.UTF8.GetByteCount(Func.readBinaryExtStr(bytes)));

        XmlTextReader xReader = new XmlTextReader(ms);
        // With no resolver, the reader fetches no external DTDs or entities while parsing.
        xReader.XmlResolver = null;

        string currentSceneName = string.Empty;
        string currentObjName = string.Empty;
        System.Object obj = null;

        try
        {
            // Every element that this loop sees must be one of the names below. Nested elements
            // written by the save methods must therefore be consumed by the matching xml_load
            // call, or the default case ends the load.
            while (xReader.Read())
            {
                if (xReader.NodeType == XmlNodeType.Element)
                {
                    switch (xReader.Name)
                    {
                        case "GameData":
                            {
                                string dataId = xReader.GetAttribute("dataId");
                                // A non-empty dataId is kept as the run id; an empty one is
                                // replaced by a new device-and-timestamp id.
                                if (dataId != string.Empty)
                                {
                                    m_saveDataId = dataId;
                                }
                                else
                                {
                                    m_saveDataId = SystemInfo.deviceUniqueIdentifier + "_" + DateTime.Now.ToString("yyMMddHHmmss");
                                }
                                string currentScene = xReader.GetAttribute("currentScene");
                                int year = Convert.ToInt32(xReader.GetAttribute("year"));
                                int season = Convert.ToInt32(xReader.GetAttribute("season"));
                                int day = Convert.ToInt32(xReader.GetAttribute("day"));
                                int hour = Convert.ToInt32(xReader.GetAttribute("hour"));
                                int minute = Convert.ToInt32(xReader.GetAttribute("minute"));
                                int second = Convert.ToInt32(xReader.GetAttribute("second"));

                                // Rebuilds total seconds from the stored parts. With
                                // ratio_dayToSeason 30, year 1, season 2, day 3, hour 4, minute 5
                                // and second 6, this is 10368000 + 5184000 + 259200 + 14400 + 300
                                // + 6 = 15825906.
                                m_worldManager.gameTime.reset(
                                    year * 86400 * 4 * m_worldManager.system.ratio_dayToSeason 
                                    + season * 86400 * m_worldManager.system.ratio_dayToSeason 
                                    + day * 86400 
                                    + hour * 3600 
                                    + minute * 60 
                                    + second);

                                // An unknown scene name is logged and the default scene is left as
                                // it was, instead of failing the load.
                                if (m_worldManager.sceneManager.scenes.ContainsKey(currentScene))
                                {
                                    m_worldManager.sceneManager.defaultScene = currentScene;
                                }
                                else
                                {
                                    Debug.Log("Current Scene is wrong!");
                                }
                            }
                            break;
                        case "Player":
                            {
                                Player player = m_worldManager.player;
                                player.xml_load(xReader);
                            }
                            break;
                        case "Npc":
                            {
                                int id = Convert.ToInt32(xReader.GetAttribute("id"));
                                // An id missing from npcDict throws, which the catch below turns
                                // into a false return.
                                m_worldManager.characterManager.npcDict[id].xml_load(xReader);
                            }
                            break;
                        case "Scene":
                            // Remembers the scene name, because the Object elements that follow
                            // are filed under the most recently read Scene. A fresh TempData
                            // replaces any entry built earlier.
                            currentSceneName = xReader.GetAttribute("name");
                            m_worldManager.sceneManager.findSceneByObjName(currentSceneName).xml_load(xReader);
                            m_tempDatas[currentSceneName] = new TempData();
                            break;
                        case "Object":
                            // A value whose type cannot be resolved or read back is stored as null
                            // under its name.
                            xml_loadObj(xReader, out obj, out currentObjName);
                            m_tempDatas[currentSceneName].datas[currentObjName] = obj;
                            break;
                        case "Shop":
                            m_worldManager.shopManager.xml_load(xReader);
                            break;
                        case "Event":
                            m_worldManager.eventManager.xml_load(xReader);
                            break;
                        // Any other element name stops the load with false.
                        default:
                            xReader.Close();
                            return false;
                    }
                }

            }
        }
        catch (Exception e)
        {
            // On failure the reader and the stream are closed, the exception is logged and the
            // load reports false; state loaded before the failure stays as it is.
            xReader.Close();
            ms.Close();
            Debug.LogException(e);
            return false;
        }
        xReader.Close();
        ms.Close();


        // When the cached game log cannot be read, a new log is started under the loaded id and
        // filled for the player's current age.
        if (!_loadGameLogData(DataPathManager.saveCacheData + "xxx.glog"))
        {
            m_gameLogData = new GameLogData(m_saveDataId);
            _updateGameLogData((int)m_worldManager.player.info.Age.value);
        }

        this.sendGameLogData();
        return true;
    }

    /// <summary>
    /// Writes the name and the type's FullName as attributes on the current Object element, then
    /// the serialized value as its child element.
    /// </summary>
    private void xml_saveObj(XmlTextWriter xWrite, System.Object obj, string objName)
    {
        xWrite.WriteAttributeString("name", objName);
        xWrite.WriteAttributeString("type", obj.GetType().FullName);

        XmlSerializer serializer = new XmlSerializer(obj.GetType());
        if (serializer != null)
        {
            serializer.Serialize(xWrite, obj);
        }
    }

    /// <summary>
    /// Reads the name and type from the Object element, moves the reader forward to the next
    /// element, which is the serialized value, and deserializes it. Type.GetType with a FullName
    /// only finds types in the calling assembly or the core library; otherwise obj stays null.
    /// </summary>
    private void xml_loadObj(XmlReader xReader, out System.Object obj, out string objName)
    {
        obj = null;
        objName = xReader.GetAttribute("name");
        string typeName = xReader.GetAttribute("type");
        Type objType = Type.GetType(typeName);
        if (objType != null)
        {
            XmlSerializer serializer = new XmlSerializer(objType);
            if (serializer != null)
            {
                // Skips whitespace and other non-element nodes between the Object start tag and
                // the value's root element.
                do
                {
                    xReader.Read();
                }
                while (xReader.NodeType != XmlNodeType.Element);
                try
                {
                    obj = serializer.Deserialize(xReader);
                }
                catch (Exception e)
                {
                    Debug.Log("Obj Data is Failed! :" + objType.Name + "/" + e);
                }
            }
        }
    }

    /// <summary>
    /// Registers one logic type's conditions and functions with LogicNodeManager and writes them as
    /// a Type element with COND and FUNC children. When getInfoDict is given, it also records the
    /// function list under the type name.
    /// </summary>
    private void xml_saveLogicObjData(XmlTextWriter xWriter, string typeName, MethodData[] conds, MethodData[] funcs, Dictionary<string, MethodData[]> getInfoDict = null)
    {

        LogicObjData objData = new LogicObjData();
        // Dictionary.Add throws when the name is already registered, so this method and
        // _loadLogicObjData cannot both register the same type name in one session.
        LogicNodeManager.instance.lobjTypeDataDict.Add(typeName, objData);
        if (getInfoDict != null)
        {
            getInfoDict[typeName] = funcs;
        }

        xWriter.WriteStartElement("Type");
        xWriter.WriteAttributeString("name", typeName);
        xWriter.WriteAttributeString("condNum", conds == null ? "0" : conds.Length.ToString());
        xWriter.WriteAttributeString("funcNum", funcs == null ? "0" : funcs.Length.ToString());
        if (conds != null)
        {
            foreach (MethodData data in conds)
            {
                xWriter.WriteStartElement("COND");
                xWriter.WriteAttributeString("name", data.name);
                // Joins the argument types with commas: a method with argument types X and Y gives
                // "X,Y," and then "X,Y" once the trailing comma is cut, and a method with none
                // gives an empty string.
                string fomat = string.Empty;
                foreach (ArgsInputType a in data.argsInputTypes)
                {
                    fomat = fomat + a.ToString() + ",";
                }
                if (data.argsInputTypes.Count > 0)
                {
                    fomat = fomat.Substring(0, fomat.Length - 1);
                }
                xWriter.WriteAttributeString("fomat", fomat);
                xWriter.WriteAttributeString("desc", data.desc);
                xWriter.WriteAttributeString("showDesc", data.showDesc.ToString());
                xWriter.WriteEndElement();
                objData.condList.Add(new MethodInfo(data.name, fomat, data.desc, data.showDesc));
            }
        }

        if (funcs != null)
        {
            foreach (MethodData data in funcs)
            {
                xWriter.WriteStartElement("FUNC");
                xWriter.WriteAttributeString("name", data.name);
                string fomat = string.Empty;
                foreach (ArgsInputType a in data.argsInputTypes)
                {
                    fomat = fomat + a.ToString() + ",";
                }
                if (data.argsInputTypes.Count > 0)
                {
                    fomat = fomat.Substring(0, fomat.Length - 1);
                }
                xWriter.WriteAttributeString("fomat", fomat);
                xWriter.WriteAttributeString("desc", data.desc);
                xWriter.WriteAttributeString("showDesc", data.showDesc.ToString());
                xWriter.WriteEndElement();
                objData.funcList.Add(new MethodInfo(data.name, fomat, data.desc, data.showDesc));
            }
        }


        xWriter.WriteEndElement();
    }

    /// <summary>
    /// Writes every registered logic type to an indented XML file under a LOGIC_OBJS root, in the
    /// same order as _loadLogicObjData.
    /// </summary>
    private void xml_saveLogicObjData(string filename)
    {
        XmlTextWriter xWriter = new XmlTextWriter(filename, null);

        xWriter.Formatting = Formatting.Indented;   // 自动换行
        xWriter.WriteStartElement("LOGIC_OBJS");
        xml_saveLogicObjData(xWriter, typeof(Player).Name, Player._condDict.Values.ToArray(), Player._funcDict.Values.ToArray());
        xml_saveLogicObjData(xWriter, typeof(GameWorldManager).Name, GameWorldManager._condDict.Values.ToArray(), GameWorldManager._funcDict.Values.ToArray());
        xml_saveLogicObjData(xWriter, typeof(GameScene).Name, GameScene._condDict.Values.ToArray(), GameScene._funcDict.Values.ToArray());
        xml_saveLogicObjData(xWriter, typeof(GoodsPack).Name, GoodsPack._condDict.Values.ToArray(), GoodsPack._funcDict.Values.ToArray());
        xml_saveLogicObjData(xWriter, typeof(GameEventManager).Name, GameEventManager._condDict.Values.ToArray(), GameEventManager._funcDict.Values.ToArray());
        xml_saveLogicObjData(xWriter, typeof(PlayerBuffController).Name, PlayerBuffController._condDict.Values.ToArray(), PlayerBuffController._funcDict.Values.ToArray());
        xml_saveLogicObjData(xWriter, typeof(CharacterObjectiveController).Name, CharacterObjectiveController._condDict.Values.ToArray(), CharacterObjectiveController._funcDict.Values.ToArray());

        // Collects the function lists of the attribute types by type name, for the AttributeSwitch
        // entries below.
        Dictionary<string, MethodData[]> dict = new Dictionary<string, MethodData[]>();

        xml_saveLogicObjData(xWriter, typeof(AttributeValue).Name, AttributeValue._condDict.Values.ToArray(), AttributeValue._funcDict.Values.ToArray(), dict);

        xml_saveLogicObjData(xWriter, typeof(AttributeGradeValue).Name, AttributeGradeValue._condDictEx.Values.ToArray(), AttributeGradeValue._funcDictEx.Values.ToArray(),dict);

        xml_saveLogicObjData(xWriter, typeof(AttributeString).Name, AttributeString._condDict.Values.ToArray(), AttributeString._funcDict.Values.ToArray(), dict);

        xml_saveLogicObjData(xWriter, typeof(AttributeBool).Name, AttributeBool._condDict.Values.ToArray(), AttributeBool._funcDict.Values.ToArray(), dict);

        xml_saveLogicObjData(xWriter, typeof(AttributeLevel).Name, AttributeLevel._condDict.Values.ToArray(), AttributeLevel._funcDict.Values.ToArray(), dict);

        xml_saveLogicObjData(xWriter, typeof(AttributeValueArray).Name, AttributeValueArray._condDict.Values.ToArray(), AttributeValueArray._funcDict.Values.ToArray(), dict);

        xml_saveLogicObjData(xWriter, typeof(AttributeZeal).Name, AttributeZeal._condDict.Values.ToArray(), AttributeZeal._funcDict.Values.ToArray(), dict);

        // An AttributeSwitch attribute whose tag equals one of the attribute type names above is
        // registered as "AttributeSwitch_" plus that tag, with that type's functions and no
        // conditions; for example, the tag AttributeValue gives "AttributeSwitch_AttributeValue".
        foreach(var a in GameWorld.Player.attributeDict.Values)
        {
            if(a is AttributeSwitch)
            {
                MethodData[] mds = null;
                if(dict.TryGetValue(a.tag,out mds))
                {
                    xml_saveLogicObjData(xWriter, typeof(AttributeSwitch).Name+"_"+a.tag, null,mds);
                }
            }
        }
        

        xWriter.WriteEndElement();

        xWriter.Close();
    }

    /// <summary>
    /// Same registration as the XML version, without writing a file. It builds the comma-joined
    /// argument format for each condition and function and adds them to the type's LogicObjData.
    /// </summary>
    private void _loadLogicObjData(string typeName, MethodData[] conds, MethodData[] funcs, Dictionary<string, MethodData[]> getInfoDict = null)
    {

        LogicObjData objData = new LogicObjData();
        LogicNodeManager.instance.lobjTypeDataDict.Add(typeName, objData);
        if (getInfoDict != null)
        {
            getInfoDict[typeName] = funcs;
        }

        if (conds != null)
        {
            foreach (MethodData data in conds)
            {
                string fomat = string.Empty;
                foreach (ArgsInputType a in data.argsInputTypes)
                {
                    fomat = fomat + a.ToString() + ",";
                }
                if (data.argsInputTypes.Count > 0)
                {
                    fomat = fomat.Substring(0, fomat.Length - 1);
                }
                objData.condList.Add(new MethodInfo(data.name, fomat, data.desc, data.showDesc));
            }
        }

        if (funcs != null)
        {
            foreach (MethodData data in funcs)
            {
                string fomat = string.Empty;
                foreach (ArgsInputType a in data.argsInputTypes)
                {
                    fomat = fomat + a.ToString() + ",";
                }
                if (data.argsInputTypes.Count > 0)
                {
                    fomat = fomat.Substring(0, fomat.Length - 1);
                }
                objData.funcList.Add(new MethodInfo(data.name, fomat, data.desc, data.showDesc));
            }
        }

    }

    /// <summary>
    /// Called from _onInit. It registers the fixed logic types, then the attribute types, and then
    /// one entry per matching AttributeSwitch attribute on the player.
    /// </summary>
    private void _loadLogicObjData()
    {
        _loadLogicObjData(typeof(Player).Name, Player._condDict.Values.ToArray(), Player._funcDict.Values.ToArray());
        _loadLogicObjData(typeof(GameWorldManager).Name, GameWorldManager._condDict.Values.ToArray(), GameWorldManager._funcDict.Values.ToArray());
        _loadLogicObjData(typeof(GameScene).Name, GameScene._condDict.Values.ToArray(), GameScene._funcDict.Values.ToArray());
        _loadLogicObjData(typeof(GoodsPack).Name, GoodsPack._condDict.Values.ToArray(), GoodsPack._funcDict.Values.ToArray());
        _loadLogicObjData(typeof(GameEventManager).Name, GameEventManager._condDict.Values.ToArray(), GameEventManager._funcDict.Values.ToArray());
        _loadLogicObjData(typeof(PlayerBuffController).Name, PlayerBuffController._condDict.Values.ToArray(), PlayerBuffController._funcDict.Values.ToArray());
        _loadLogicObjData(typeof(CharacterObjectiveController).Name, CharacterObjectiveController._condDict.Values.ToArray(), CharacterObjectiveController._funcDict.Values.ToArray());

        Dictionary<string, MethodData[]> dict = new Dictionary<string, MethodData[]>();

        _loadLogicObjData(typeof(AttributeValue).Name,
            AttributeValue._condDict.Values.ToArray(),
            AttributeValue._funcDict.Values.ToArray(),
            dict);

        _loadLogicObjData(typeof(AttributeGradeValue).Name,
            AttributeGradeValue._condDictEx.Values.ToArray(),
            AttributeGradeValue._funcDictEx.Values.ToArray(),
            dict);

        _loadLogicObjData(typeof(AttributeString).Name,
            AttributeString._condDict.Values.ToArray(),
            AttributeString._funcDict.Values.ToArray(),
            dict);

        _loadLogicObjData(typeof(AttributeBool).Name,
            AttributeBool._condDict.Values.ToArray(),
            AttributeBool._funcDict.Values.ToArray(),
            dict);

        _loadLogicObjData(typeof(AttributeLevel).Name,
            AttributeLevel._condDict.Values.ToArray(),
            AttributeLevel._funcDict.Values.ToArray(),
            dict);

        _loadLogicObjData(typeof(AttributeValueArray).Name,
            AttributeValueArray._condDict.Values.ToArray(),
            AttributeValueArray._funcDict.Values.ToArray(),
            dict);

        _loadLogicObjData(typeof(AttributeZeal).Name,
            AttributeZeal._condDict.Values.ToArray(),
            AttributeZeal._funcDict.Values.ToArray(),
            dict);

        // Only switches whose tag matches a registered attribute type name get an entry; other
        // switches are skipped.
        foreach(var a in GameWorld.Player.attributeDict.Values)
        {
            if(a is AttributeSwitch)
            {
                MethodData[] mds = null;
                if(dict.TryGetValue(a.tag,out mds))
                {
                    _loadLogicObjData(typeof(AttributeSwitch).Name + "_" + a.tag, null, mds);
                }
            }
        }
    }

    /// <summary>
    /// Writes one element named by title with a num attribute equal to the array length, followed
    /// by one Item per method carrying its name, comma-joined argument format and description.
    /// </summary>
    private void xml_writeMethodData(XmlTextWriter xWriter, string title, MethodData[] mds)
    {
        xWriter.WriteStartElement(title);
        int num = mds.Length;

        xWriter.WriteAttributeString("num", num.ToString());

        foreach (MethodData data in mds)
        {
            xWriter.WriteStartElement("Item");
            xWriter.WriteAttributeString("name", data.name);
            string fomat = string.Empty;
            foreach (ArgsInputType a in data.argsInputTypes)
            {
                fomat = fomat + a.ToString() + ",";
            }
            if (data.argsInputTypes.Count > 0)
            {
                fomat = fomat.Substring(0, fomat.Length - 1);
            }
            xWriter.WriteAttributeString("fomat", fomat);
            xWriter.WriteAttributeString("desc", data.desc);
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();
    }




    /// <summary>
    /// Truncates the file and writes the current game log in binary. Any exception is dropped, so a
    /// failure can leave the file empty or partly written.
    /// </summary>
    private void _saveGameLogData(string filename)
    {
        if (m_gameLogData == null)
        {
            return;
        }
        try
        {
            FileInfo t = new FileInfo(filename);
            System.IO.FileStream fs = t.Open(System.IO.FileMode.OpenOrCreate);
            fs.SetLength(0);
            BinaryWriter w = new BinaryWriter(fs);
            m_gameLogData.Write(w);
            fs.Close();
            fs.Dispose();
        }
        catch
        {
        }
    }

    /// <summary>
    /// Replaces m_gameLogData with the log read from the file and returns true. When the file is
    /// missing or reading throws, it returns false and the current log is left as it was.
    /// </summary>
    private bool _loadGameLogData(string filename)
    {
        try
        {
            if (!File.Exists(filename))
            {
                return false;
            }
            FileStream file = System.IO.File.OpenRead(filename);
            if (file == null)
            {
                return false;
            }
            BinaryReader r = new BinaryReader(file);
            m_gameLogData = new GameLogData().Read(r);
            file.Close();
            file.Dispose();
        }
        catch
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the log cached from an earlier run, marks it Discard and sends it; it does nothing
    /// when no cached log can be read. Afterwards m_gameLogData holds that old log.
    /// </summary>
    public void trySendOldGameLogData()
    {
        if (!this._loadGameLogData(DataPathManager.saveCacheData + "xxx.glog"))
        {
            return;
        }

        m_gameLogData.gameDataState = GameLogData.GameDataState.Discard;

        this.sendGameLogData();
    }

    /// <summary>
    /// Sends nothing when there is no log, when the log has no attribute entries yet, or when
    /// building its binary form gives null.
    /// </summary>
    public void sendGameLogData()
    {
        if (m_gameLogData == null || m_gameLogData.attributeDict.Count == 0)
        {
            return;
        }
        string id = m_gameLogData.id;
        byte[] bs = m_gameLogData.buildBinaryData();
        if (bs == null)
        {
            return;
        }
        Dictionary<string, string> d = new Dictionary<string, string>();
        d.Add("id", id.ToString());
        // Uploads the bytes as "UploadSave" with the file name id + ".glog" and the id as an extra
        // field.
        Protocol.instance.SendByte("UploadSave", bs, id + ".glog",d);
    }

    /// <summary>
    /// Rebuilds the event and objective parts of the log from the player's flags, then records
    /// attribute and skill values under the given age.
    /// </summary>
    private void _updateGameLogData(int age)
    {
        m_gameLogData.clearEventData();

        Player p = m_worldManager.player;
        //事件日志
        foreach (var a in p.flagData.eventCount)
        {
            // Each event logs the first key of its result counts; First throws on an empty
            // collection, so every event entry needs at least one result.
            m_gameLogData.eventDict[a.Key] = a.Value.resultCount.First().Key.ToString();
        }

        foreach (var a in p.flagData.objectiveFlag)
        {
            m_gameLogData.objectiveDict[a.Key] = a.Value;
        }

        // At age 3 or below, only the events and objectives are logged and the attribute and skill
        // values are not.
        if (age <= 3) return;
        m_gameLogData.setAttributeData(age, p.info.Constitution.titleName, p.info.Constitution.value.ToString());
        m_gameLogData.setAttributeData(age, p.info.Wisdom.titleName, p.info.Wisdom.value.ToString());
        m_gameLogData.setAttributeData(age, p.info.Charisma.titleName, p.info.Charisma.value.ToString());
        m_gameLogData.setAttributeData(age, p.info.HomeSalary.titleName, p.info.HomeSalary.value.ToString());
        m_gameLogData.setAttributeData(age, p.info.HomeRelationship.titleName, p.info.HomeRelationship.value.ToString());
        foreach(var a in p.skillManager.skillDict.Values)
        {
            m_gameLogData.setAttributeData(age, a.skillName, a.level.ToString());
        }

    }

    /// <summary>
    /// Saves on application quit unless quitGame has been set. xml_saveGameData itself does nothing
    /// without a game log or a current scene.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (!quitGame)
        {
            xml_saveGameData();
        }
    }

    /// <summary>
    /// When set, OnApplicationQuit skips the save.
    /// </summary>
    [HideInInspector]
    public bool quitGame;
}
