using UnityEngine;

/**
 @class GameSite
 @brief 场景点类
*/
public class GameSite : MonoBehaviour
{
	/** 场景Id */
	public int sceneId;
	/// <summary>
	/// Only assigned in init(); pos throws until init() has run.
	/// </summary>
	private RectTransform m_rt;	

	// Function

	/// @property pos
	///		位置
	public Vector2 pos
	{
		// Local position within the parent map, not world space.
		get { return m_rt.localPosition; }
	}

	void Awake()
	{
	}

	public void init()
	{
		m_rt = GetComponent<RectTransform>();
	}

	void Start()
	{

	}

	void Update()
	{

	}
}
