/*
 * Makes every Image and Text under this object pulse between MinAlpha and MaxAlpha. A timer rises
 * and falls between changeSpeed times each bound, and alpha is the timer divided by changeSpeed,
 * so one sweep takes about changeSpeed times the alpha range in seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_AutoFlicker : MonoBehaviour
{
	/*** type ***/
	private enum State
	{
		In,
		Out
	}

	public float MinAlpha;
	public float MaxAlpha = 1;
	public float changeSpeed = 1;	// seconds needed to change

	private State m_state = State.Out;
	/// <summary>
	/// Starting at 1 and falling means the first frames show an alpha of 1 divided by changeSpeed.
	/// </summary>
	private float m_timer = 1;	// a-b in seconds

	void Update()
	{
		switch(m_state)
		{
		case State.In:
			// The timer is clamped at the bound and then turns around, so the alpha never passes
			// the limits for long.
			if (m_timer >= changeSpeed * MaxAlpha)
			{
				m_timer = changeSpeed * MaxAlpha;
				m_state = State.Out;
			}
			else
			{
				m_timer += Time.deltaTime;
			}
			break;
		case State.Out:
			if (m_timer <= changeSpeed * MinAlpha)
			{
				m_timer = changeSpeed * MinAlpha;
				m_state = State.In;
			}
			else
			{
				m_timer -= Time.deltaTime;
			}
			break;
		}

		// With changeSpeed 2, MinAlpha 0.2 and MaxAlpha 1, the timer swings between 0.4 and 2,
		// which gives an alpha of 0.2 to 1.
		_setAlpha(m_timer / changeSpeed);
	}

	private void _setAlpha(float a)
	{
		Image[] lis = GetComponentsInChildren<Image>();
		foreach (Image i in lis)
		{
			Color cl = i.color;
			cl.a = a;
			i.color = cl;
		}
		
		Text[] lis1 = GetComponentsInChildren<Text>();
		foreach (Text i in lis1)
		{
			Color cl = i.color;
			cl.a = a;
			i.color = cl;
		}
	}
}
