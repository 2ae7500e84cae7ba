/*
 * Startup stage that runs the title screen. _onInit finds GameStartupUI, shrinks its canvas
 * reference resolution and hooks up the five buttons. _onEnter shows the continue button only when
 * saved data exists. Each update advances a Wait, Play, Close cycle that spawns the
 * GameStartupShow prefab after the wait time and closes it after the play time. Button handlers
 * open the loading frame and set a countdown of 2, and the matching new, load or replace routine
 * runs on the second update after the click.
 */
using UnityEngine;
using UnityEngine.UI;

/**
 @class GameStartupStage
 @brief 游戏开机舞台类
*/
public class GameStartupStage : StageManager.Stage
{
	enum StartupShowState
	{
		Wait,       //等待
		Play,       //播放
		Close,      //关闭
	}

	/** 游戏开始展示播放时间 */
	public float gameStartShowPlayTime = 100f; // sec          
	/** 游戏开始展示等待时间 */
	public float gameStartShowWaitTime = 12f; // sec
	/** 游戏开始展示淡入淡出时间 */
	public float gameStartShowFadeInOutTime = 0.7f; // sec

	private GameStartupUI gameUI;
	private float m_waitTimer;
	private float m_playTimer;
	private GameStartupShow m_startupShow;
	private StartupShowState m_showState = StartupShowState.Wait;
	private int m_needNewGame;
	private int m_needOldToNewGame;
	private int m_needLoadGame;

	// Life time
	protected override bool _onInit()
	{
		gameUI = GetComponentInChildren<GameStartupUI>();

		if (gameUI == null)
		{
			Debug.LogError("Not found GameStartupUI!");
			return false;
		}

		CanvasScaler scaler = gameUI.GetComponent<CanvasScaler>();
		// Both calls fetch the same scaler, so its reference resolution is scaled by 0.8 in place:
		// 1920×1080 would become 1536×864.
		gameUI.GetComponent<CanvasScaler>().referenceResolution = scaler.referenceResolution * 0.8f;

		EventTriggerListener el = EventTriggerListener.Get(gameUI.uiNewGameBtn.gameObject);
		el.onClick += onNewGameClicked;

		el = EventTriggerListener.Get(gameUI.uiOldGameBtn.gameObject);
		el.onClick += onContinueClicked;
		
		el = EventTriggerListener.Get(gameUI.uiNewGameYesBtn.gameObject);
		el.onClick += onNewGameConfirm;
		
		el = EventTriggerListener.Get(gameUI.uiNewGameNoBtn.gameObject);
		el.onClick += onNewGameCancel;

		el = EventTriggerListener.Get(gameUI.uiCommunityBtn.gameObject);
		el.onClick += OnCommunityStageBtnClick;

		return true;          
	}

	protected override void _onRelease()
	{

	}

	protected override void _onEnter()
	{
		m_showState = StartupShowState.Wait;
		m_playTimer = 0;
		m_waitTimer = 0;
		if (!MainGame.instance.haveGameData())
		{
			gameUI.uiOldGameBtn.gameObject.SetActive(false);
		}
		else
		{
			gameUI.uiOldGameBtn.gameObject.SetActive(true);
		}
	}

	protected override void _onLeave()
	{
		
	}

	// Update is called once per frame
	protected override void _onUpdate(float deltaTime)
	{
		// Without a show prefab the cycle is skipped, but the pending-action countdowns below
		// still run.
		if (gameUI.startupShow != null)
		switch (m_showState)
		{
		case StartupShowState.Wait:
			m_waitTimer += deltaTime;

			if (m_waitTimer >= gameStartShowWaitTime)
			{
				m_startupShow = (GameStartupShow)Instantiate(gameUI.startupShow);
				m_startupShow.fadeInOutTime = gameStartShowFadeInOutTime;
				m_startupShow.startupStage = this;
				m_startupShow.transform.SetParent(transform);
				m_showState = StartupShowState.Play;
				m_waitTimer = 0;
			}
			break;
		case StartupShowState.Play:
			m_playTimer += deltaTime;

			if (m_playTimer >= gameStartShowPlayTime)
			{
				m_playTimer = 0;
				// close() calls back onGameShowClosed, which sets Wait, and the next line
				// overrides it with Close. After a timed run the cycle therefore stays idle, while
				// a close() made elsewhere restarts the wait.
				m_startupShow.close();
				m_showState = StartupShowState.Close;
			}
			break;
		case StartupShowState.Close:
			break;
		}

		// A click sets 2, the next update makes it 1, and the update after that makes it 0 and
		// starts the game.
		if (m_needNewGame > 0)
		{
			m_needNewGame--;
			if (m_needNewGame == 0)
			{
				_newGame();
			}
		}
		if (m_needLoadGame > 0)
		{
			m_needLoadGame--;
			if (m_needLoadGame == 0)
			{
				_loadGame();
			}
		}
		if (m_needOldToNewGame > 0)
		{
			m_needOldToNewGame--;
			if (m_needOldToNewGame == 0)
			{
				_oldToNewGame();
			}
		}
	}

	public void onGameShowClosed()
	{
		m_showState = StartupShowState.Wait;
		m_playTimer = 0;
		m_waitTimer = 0;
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

	// Message
	public void onNewGameClicked()
	{
		// The continue button is active only when _onEnter found saved data, so in that case
		// starting a new game first asks for confirmation.
		if (gameUI.uiOldGameBtn.isActiveAndEnabled)
		{
			gameUI.uiNewGameConfirm.gameObject.SetActive(true);
			return;
		}
		MainGame game = MainGame.instance;
		game.openLoadingFrame();
		m_needNewGame = 2;
	}

	public void onContinueClicked()
	{
		MainGame game = MainGame.instance;
		game.openLoadingFrame();
		m_needLoadGame = 2;
	}

	public void onNewGameConfirm()
	{
		MainGame game = MainGame.instance;
		game.openLoadingFrame();
		m_needOldToNewGame = 2;
	}

	private void _newGame()
	{
		MainGame game = MainGame.instance;
		game.clearGameData();
		GameWorldManager.instance.resetGameData();
		game.createNewData();
		game.startGame(false);
	}

	private void _oldToNewGame()
	{
		MainGame game = MainGame.instance;
		// Logs for the save being replaced are sent before its data is cleared.
		game.trySendOldGameLogData();
		game.clearGameData();
		GameWorldManager.instance.resetGameData();
		game.createNewData();
		gameUI.uiNewGameConfirm.gameObject.SetActive(false);
		game.startGame(false);
	}

	private void _loadGame()
	{
		MainGame game = MainGame.instance;
		GameWorldManager.instance.resetGameData();
		bool loadResult = true;
		// If loading fails, the world is rebuilt from new data and startGame gets false, the same
		// flag a new game passes.
		if (!game.loadGameData())
		{
			game.clearGameData();
			GameWorldManager.instance.resetGameData();
			game.createNewData();
			loadResult = false;
		}

		game.startGame(loadResult);
	}

	public void onNewGameCancel()
	{
		gameUI.uiNewGameConfirm.gameObject.SetActive(false);
	}

	public void OnCommunityStageBtnClick()
	{
		LoginManager.instance.Open();
	}
}
