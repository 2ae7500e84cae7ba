using UnityEngine;

/**
 @class GameStartupShow
 @brief 游戏开机展示类
*/
public class GameStartupShow : MonoBehaviour
{
	/** 淡入淡出时间 */
	public float fadeInOutTime = 0.5f; // sec
	/// <summary>
	/// These fields are not used in this class.
	/// </summary>
	private float m_fadeInTimer;
	private float m_fadeOutTimer;
	private float m_alpha;
	private AudioSource m_audio;
	public GameStartupStage startupStage;

	// Function
	public void close()
	{
		startupStage.onGameShowClosed();
		Destroy(gameObject);
	}
}
