/*
 * Shows a sequence of UI items one at a time on click, fading each in, and at the end fades out
 * and destroys its own game object. Items come from existing children through buildAsideItems or
 * from GameAside text data through addAsideText, and setGameAside must come first wherever timings
 * or the text prefab are read. Clicks reach onClicked, which advances m_currentAsideIdx and picks
 * the next state, while Update feeds scaled frame time to that state's handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AsideCurtain : MonoBehaviour
{	
	int m_idx;
	GameAside m_gameAside = null;
	Image m_uiImage = null;
	/// <summary>
	/// Items in display order; m_currentAsideIdx indexes into it, starting at -1 so the first click
	/// shows item 0.
	/// </summary>
	List<GameObject> m_objList = new List<GameObject>();
	
	public delegate void onLeaveDelegate(int idx);
	public delegate void onDestroyDelegate(int idx);
	
	
	/**	estate.
	*/
	int m_currentAsideIdx = -1;
	float m_autoPlayTimer = 0.0f;
	float m_fadeOutTimer = 0.0f;
	float m_fadeInTimer = 0.0f;
	/// <summary>
	/// Multiplies frame time during fades; each click while fading multiplies it by 4, so two
	/// clicks run the fade 16 times faster. It is reset to 1 when a fade or wait ends.
	/// </summary>
	float m_fadeBoostValue = 1.0f;
	/// <summary>
	/// When true, passing the last item parks the curtain in EndWait instead of fading out; there
	/// clicks and updates do nothing until leave or clear is called.
	/// </summary>
	public bool endWait = false;
	enum State
	{
		Normal,
		FadeIn,
		
		FadeOut,
		AutoPlayWait,
		EndWait,
	};
	State m_state = State.Normal;
	
	
	/**	event register.
	*/
	event onLeaveDelegate _onLeaveEvent = null;
	event onDestroyDelegate _onDestroyEvent = null;
	public void registerEvent(onLeaveDelegate leave, onDestroyDelegate destroy)
	{
		this._onLeaveEvent += leave;
		this._onDestroyEvent += destroy;
	}
	public void releaseEvent(onLeaveDelegate leave, onDestroyDelegate destroy)
	{
		this._onLeaveEvent -= leave;
		this._onDestroyEvent -= destroy;
	}
	
	/**	get&set properties.
	*/
	public UnityEngine.Color color
	{
		set { m_uiImage.color = value; }
	}
	
	/**	MonoBehavior implements.
	*/
	void Awake()
	{
		// Without an Image, one is added with alpha 0, giving the object a fully transparent
		// graphic.
		m_uiImage = GetComponent<Image>();
		if (m_uiImage == null)
		{
			m_uiImage = gameObject.AddComponent<Image>();
			
			UnityEngine.Color cr = m_uiImage.color;
			cr.a = 0.0f;
			m_uiImage.color = cr;
		}
		EventTriggerListener.Get(this.gameObject).onClick += () => { this.onClicked(); };
	}
	void Update()
	{
		this.update(Time.deltaTime);
	}
	
	/**
	*/
	public void setGameAside(GameAside ga, int idx)
	{
		m_gameAside = ga;
		m_idx = idx;
	}
	
	/**	create.
	*/
	public void buildAsideItems()
	{
		// Earlier entries are dropped from the list but not destroyed; each child is then hidden
		// with alpha 0 until its turn.
		m_objList.Clear();
		for (int i=0; i<this.transform.childCount; ++i)
		{
			GameObject go = this.transform.GetChild(i).gameObject;
			m_objList.Add(go);
			Func.setAlpha(0.0f, go);
		}
	}
	public void addAsideText(GameAside.AsideTextData ad)
	{
		Text text = MonoBehaviour.Instantiate(m_gameAside.prefabUIText) as Text;
		text.fontSize = ad.fontSize;
		text.text = ad.text;
		
		UnityEngine.Color cr = ad.color;
		cr.a = 0.0f;
		text.color = cr;
		text.rectTransform.SetParent(this.transform, false);
		
		m_objList.Add(text.gameObject);
	}
	public void addAsideText(GameAside.AsideTextData[] ads)
	{
		foreach (var ad in ads)
		{
			this.addAsideText(ad);
		}
	}
	public void setText(int textIdx, string text)
	{
		if (textIdx >= m_objList.Count)
		{
			return;
		}
		
		m_objList[textIdx].GetComponent<Text>().text = text;
	}
	
	
	public void update(float deltaTime)
	{
		deltaTime *= m_fadeBoostValue;
		
		switch (m_state)
		{
			case State.FadeIn:		{ this._updateItemFadeIn(deltaTime);	}	break;
			case State.FadeOut:		{ this._updateFadeOut(deltaTime);		}	break;
			case State.AutoPlayWait:{ this._updateAutoPlayWait(deltaTime);	}	break;
			case State.EndWait:																break;
		}
	}
	public void clear()
	{
		foreach (var go in m_objList)
		{
			MonoBehaviour.DestroyImmediate(go);
		}
		m_objList.Clear();
		
		m_currentAsideIdx = -1;
		m_state = State.Normal;
		m_fadeOutTimer = 0.0f;
		m_fadeInTimer = 0.0f;
		m_fadeBoostValue = 1.0f;
	}
	
	void _updateItemFadeIn(float deltaTime)
	{
		// Counts down from textFadeInTime, and alpha is 1 minus the remaining fraction: a 2-second
		// fade with 1.5 left gives 0.25.
		m_fadeInTimer -= deltaTime;
		
		var go = m_objList[m_currentAsideIdx];
		Text textComp = go.GetComponent<Text>();
		bool boVoidText = false;
		if (textComp != null)
		{
			if (textComp.text == string.Empty)
			{
				boVoidText = true;
			}
		}
		
		if (boVoidText || (m_fadeInTimer <= 0.0f))
		{
			m_fadeBoostValue = 1.0f;
			
			if (m_gameAside.autoPlayWaitTime > 0.0f)
			{
				// An empty text ends its fade at once and gets a zero wait, so the next update
				// advances to the following item.
				m_autoPlayTimer = boVoidText ? 0.0f : m_gameAside.autoPlayWaitTime;
				m_state = State.AutoPlayWait;
			}
			else
			{
				m_state = State.Normal;
			}
			m_fadeInTimer = 0.0f;
			
			Func.setAlpha(1.0f, go);
		}
		else
		{
			Func.setAlpha(1.0f - m_fadeInTimer / m_gameAside.textFadeInTime, go);
		}
	}
	
	public void leave()
	{
		m_state = State.FadeOut;
		this._onLeave();
		m_fadeOutTimer = m_gameAside.curtainFadeOutTime;
	}
	void _updateFadeOut(float deltaTime)
	{
		m_fadeOutTimer -= deltaTime;
		
		if (m_fadeOutTimer <= 0.0f)
		{
			m_fadeBoostValue = 1.0f;
			m_fadeOutTimer = 0.0f;
			
			// clear destroys the items and resets the state before listeners hear of destruction;
			// Unity removes the object itself at the end of the frame.
			this.clear();
			
			this._onDestroy();
			MonoBehaviour.Destroy(this.gameObject);
		}
		else
		{
			float ratio = m_fadeOutTimer / m_gameAside.curtainFadeOutTime;
			Func.setAlpha(ratio, this.gameObject);
		}
	}
	void _updateAutoPlayWait(float deltaTime)
	{
		m_autoPlayTimer -= deltaTime;
		
		if (m_autoPlayTimer <= 0.0f)
		{
			m_fadeBoostValue = 1.0f;
			m_autoPlayTimer = 0.0f;
			m_state = State.Normal;
			
			// State is Normal here, so this call advances to the next item rather than only
			// shortening the wait.
			this.onClicked();
		}
	}


	void _onLeave()
	{
		if (_onLeaveEvent != null)
		{
			_onLeaveEvent(m_idx);
		}
	}
	void _onDestroy()
	{
		if (_onDestroyEvent != null)
		{
			_onDestroyEvent(m_idx);
		}
	}
	
	/**	EventTriggerListener On Click.
	*/
	public void onClicked()
	{
		switch (m_state)
		{
			case State.FadeIn:		{ m_fadeBoostValue *= 4.0f; return; }
			case State.AutoPlayWait:{ m_autoPlayTimer = 0.0f; return; }
			case State.FadeOut:		{ m_fadeBoostValue *= 4.0f; return; }
			case State.EndWait:{ return; }
		}
		
		// With three items, the fourth advancing click makes the index 3 and ends the sequence;
		// the fade-out path repeats the steps of leave.
		if (++m_currentAsideIdx >= m_objList.Count)
		{
			if (endWait)
			{
				m_state = State.EndWait;
			}
			else
			{
				m_state = State.FadeOut;
				this._onLeave();
				m_fadeOutTimer = m_gameAside.curtainFadeOutTime;
			}
		}
		else
		{
			m_state = State.FadeIn;
			m_fadeInTimer = m_gameAside.textFadeInTime;
		}
	}
}
