/*
 * Runs the world map panel. It indexes the GameSite children under uiGroup by scene id, shows only
 * discovered sites plus the current one, lets the player pick a site, pulses the picked site's
 * scale, and travels there. A click selects a target and computes its travel time; the move button
 * then calls move(), which recomputes the time, passes it to the game system and leaves the
 * current scene. init must run before open, clicks or move, because it sets the static instance
 * and fills the dictionary every lookup depends on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameMap : MonoBehaviour {

	private static GameMap _instance;

	public RectTransform uiGroup;
    public RectTransform uiMoveBtn;
    public Text uiCostTime;
    public Image uiPlayer;

	/// <summary>
	/// Divisor in the travel time formula together with moveSpeedRate; a zero product makes the
	/// float division give Infinity.
	/// </summary>
	public float moveSpeed = 10f;
	public float effectZoomInRate = 0.5f;
	/// <summary>
	/// One pulse cycle lasts effectTime: the site grows during the first effectRate/2 of it,
	/// shrinks during the next effectRate/2, then stays at scale 1 for the rest.
	/// </summary>
	public float effectTime = 1;
	public float effectRate = 0.7f;
	[HideInInspector]	//移动速度加成比率
	public float moveSpeedRate = 1f;

	private float m_effectZoomInSpeed;
	private float m_effectTimer;
	/// <summary>
	/// Keyed by GameSite.sceneId; a later child with the same id replaces an earlier one.
	/// </summary>
	private Dictionary<int, GameSite> m_siteDict = new Dictionary<int, GameSite>();
	private GameSite m_target;
	private float m_defaultMoveTime;
	private float m_moveTime;

	public static GameMap instance
	{
		get
		{
			return GameMap._instance;
		}
	}

	public GameMap()
	{
	}
	
	public void init()
	{
		GameMap._instance = this;
		GameSite[] gs = this.uiGroup.GetComponentsInChildren<GameSite>();
		foreach (GameSite site in gs)
		{
			// gs2 is declared inside the loop, so each click delegate captures its own site.
			GameSite gs2 = this.m_siteDict[site.sceneId] = site;
			gs2.init();
			EventTriggerListener.Get(site.gameObject).onClick = delegate
			{
				this._onGameSiteClicked(gs2);
			};
		}
	}

    void Awake()
    {
    }
	
	// Update is called once per frame
	private void Update()
	{
		if (this.m_target != null)
		{
            // Growth rate in scale per second. With effectZoomInRate 0.5, effectTime 1 and
            // effectRate 0.7, the scale grows for 0.35 s to about 1.175, shrinks back over the
            // next 0.35 s, and is held at 1 for 0.3 s.
            this.m_effectZoomInSpeed = this.effectZoomInRate / this.effectTime;
			RectTransform myself = this.m_target.GetComponent<RectTransform>();
			this.m_effectTimer += Time.deltaTime;
			if (this.m_effectTimer < this.effectRate * 0.5f * this.effectTime)
			{
				float s = this.m_effectZoomInSpeed * Time.deltaTime;
				myself.transform.localScale += new Vector3(s, s, 0f);
			}
            else if (this.m_effectTimer < this.effectRate * this.effectTime)
			{
				float s = -this.m_effectZoomInSpeed * Time.deltaTime;
				myself.transform.localScale += new Vector3(s, s, 0f);
			}
            else if (this.m_effectTimer < this.effectTime)
            {
				myself.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                // Wrapping the timer to zero here starts the next pulse on the following frame.
                this.m_effectTimer = 0f;
            }
		}
	}
	
	public void open()
	{
		Player player = GameWorld.Player;
        // While the current scene's id is 1, the map refuses to open and the player only speaks a
        // line.
        if (GameWorldManager.instance.sceneManager.currentScene.sceneID == 1) {
            player.say("有股神奇的力量在阻止我打开地图...");
			return;
        }
        if (player.flagData.canNotChangeScene > 0)
        {
            player.say("现在哪也不能去,还是算了...");
            return;
        }
        base.gameObject.SetActive(true);
        uiPlayer.sprite = player.faceSprite;
		// The current scene must have a site in the dictionary, or the indexer throws
		// KeyNotFoundException.
		GameSite site = this.m_siteDict[GameWorldManager.instance.sceneManager.currentScene.sceneID];
		// The player marker sits 40 units above the current site.
		this.uiPlayer.rectTransform.localPosition = site.pos + new Vector2(0f, 40f);
		List<int> discoverSceneList = player.subInfo.sceneList;

		foreach (int sceneID in m_siteDict.Keys)
        {
			// A site is shown only if its scene is in the player's discovered list or is the
			// current scene.
			this.m_siteDict[sceneID].gameObject.SetActive(discoverSceneList.Contains(sceneID) || sceneID == GameWorldManager.instance.sceneManager.currentScene.sceneID);
		}
	}

    public void close()
    {
        this._resetTarget();
        base.gameObject.SetActive(false);
    }

    /// <summary>
    /// 移动到指定场景
    /// </summary>
    /// <param name="targetSceneId"></param>
    /// <param name="withMoveSpeedRate"></param>
    /// <returns></returns>
    public bool move(int targetSceneId, bool withMoveSpeedRate = true)
    {
        GameWorldManager gwm = GameWorldManager.instance;
        // An unknown scene id returns false and nothing moves.
        GameScene scene = gwm.sceneManager.findScene(targetSceneId);
        if (scene == null)
        {
            return false;
        }
        //计算移动所需时间
        _updateMoveTime(scene.sceneID, withMoveSpeedRate);
        // The cost is stored on the system before leaveScene is called; it is 0 when either scene
        // has no site on this map.
        gwm.system.changeSceneCostTime = this.m_moveTime;
        //移动
        gwm.player.leaveScene(scene);
        return true;
    }

	/// <summary>
	/// 移动到选中的场景
	/// </summary>
	public void move()
	{
        // A player who cannot change scene gets a message, and the selection is kept.
        if (!GameWorld.Player.canChangeScene)
        {
            GameWorld.Player.say_system("还不能离开这里...");
            return;
        }
		if (this.m_target == null)
		{
			return;
		}
		// Always applies moveSpeedRate, because the default argument is used.
		this.move(this.m_target.sceneId);
	}

	private void _onGameSiteClicked(GameSite gs)
	{
		this.m_effectTimer = 0f;
		this._resetTarget();
		// Clicking the current scene's site only clears the previous selection and selects
		// nothing.
		if (gs != this.m_siteDict[GameWorldManager.instance.sceneManager.currentScene.sceneID])
		{
			this.m_target = gs;
            this.uiMoveBtn.gameObject.SetActive(true);
			this._updateMoveTime(gs.sceneId);
            // Shows m_moveTime divided by 60 and truncated, so a time of 1800 displays as 30.
            this.uiCostTime.text = ((int)(this.m_moveTime / 60f)).ToString();
		}
	}

	private void _resetTarget()
	{
		if (this.m_target != null)
		{
			RectTransform myself = this.m_target.GetComponent<RectTransform>();
			myself.localScale = new Vector3(1f, 1f, 1f);
			this.m_target = null;
		}
        this.uiMoveBtn.gameObject.SetActive(false);
	}

	/// <summary>
	/// 更新移动时间
	/// </summary>
	/// <param name="targetSceneId"></param>
	private void _updateMoveTime(int targetSceneId, bool withMoveSpeedRate = true)
	{
		GameWorldManager gwm = GameWorldManager.instance;
		int currentSceneId = gwm.sceneManager.currentScene.sceneID;
		// Either scene lacking a site gives a time of 0 instead of throwing.
		if (!this.m_siteDict.ContainsKey(currentSceneId))
		{
			this.m_moveTime = 0f;
			return;
		}
		if (!this.m_siteDict.ContainsKey(targetSceneId))
		{
			this.m_moveTime = 0f;
			return;
		}
		GameSite currentSite = this.m_siteDict[currentSceneId];
		GameSite targetSite = this.m_siteDict[targetSceneId];
        if (withMoveSpeedRate)
        {
            // Distance over speed, times 60: sites 300 units apart with moveSpeed 10 and rate 1
            // give 300 / 10 * 60 = 1800.
            this.m_moveTime = (currentSite.pos - targetSite.pos).magnitude / (this.moveSpeed * this.moveSpeedRate) * 60f;
        }
        else
        {
            this.m_moveTime = (currentSite.pos - targetSite.pos).magnitude / this.moveSpeed * 60f;
        }
	}
}
