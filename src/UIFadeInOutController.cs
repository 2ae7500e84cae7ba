/*
 * Fades a UI object in, holds it, then fades it out and destroys it, using a timer that advances
 * once per repaint. With autoPlay the hold ends on its own, and each click shortens it. Without
 * autoPlay the hold lasts until a click arrives after stayTime has passed.
 */
using UnityEngine;

public class UIFadeInOutController : MonoBehaviour
{
	/*** type ***/
	public enum State
	{
		FadeIn,
		Stay,
		FadeOut,
	}


	/*** field ***/
	public bool autoPlay = true;
	public float stayTime = 2;
	public float fadeInTime = 1;
	public float fadeOutTime = 1;
	public float clickSpeedUpRate = 4;

	private State m_state;
	private float m_timer;
	/// <summary>
	/// Multiplier applied only while in Stay; clicks raise it when autoPlay is on.
	/// </summary>
	private float m_speed = 1;
	

	/*** property ****/
	public State state
	{
		get
		{
			return m_state;
		}
	}

	public float timer
	{
		get
		{
			return m_timer;
		}
	}


	/*** function ***/
	void Awake()
	{
	}

	void OnGUI()
	{
		// Ticks from OnGUI only on the repaint event, so the frame time is added once a frame.
		if (Event.current.type != UnityEngine.EventType.Repaint)
		{
			return;
		}
		float timePerFrame = Time.deltaTime;

		switch(m_state)
		{
		// Alpha rises linearly from 0 to 1; with fadeInTime 1, a timer of 0.25 gives an alpha of
		// 0.25.
		case State.FadeIn:
			m_timer += timePerFrame;
			if (m_timer >= fadeInTime)
			{
				m_timer = 0;
				m_state = State.Stay;
				Func.setAlpha(1, gameObject);
			}
			else
			{
				Func.setAlpha(m_timer / fadeInTime, gameObject);
			}
			break;
		// Without autoPlay the timer keeps running past stayTime, and only onClicked moves the
		// state on.
		case State.Stay:
			if (autoPlay)
			{
				timePerFrame *= m_speed;
				if (m_timer >= stayTime)
				{
					m_timer = 0;
					m_state = State.FadeOut;
				}
			}
			m_timer += timePerFrame;
			break;
		case State.FadeOut:
			m_timer += timePerFrame;
			if (m_timer >= fadeOutTime)
			{
				m_timer = 0;
				Destroy(gameObject);
			}
			else
			{
				Func.setAlpha(1 - m_timer / fadeOutTime, gameObject);
			}
			break;
		}
	}

	/// <summary>
	/// With autoPlay and clickSpeedUpRate 4, two clicks make the speed 16, so a hold of 2 seconds
	/// passes in 0.125 seconds.
	/// </summary>
	public void onClicked()
	{
		if (autoPlay)
		{
			m_speed *= clickSpeedUpRate;
		}
		else if(m_state == State.Stay && m_timer >= stayTime)
		{
			m_timer = 0;
			m_state = State.FadeOut;
		}
	}
}
