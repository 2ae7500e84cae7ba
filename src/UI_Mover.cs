/*
 * Moves the object in local space between from and to over totalTime, with separate easing for
 * each direction, and fires registered callbacks as the travelled share of the path passes their
 * thresholds. goTo and goBack set the direction and, when reversing mid-move, turn the distance
 * already covered into a matching timer. Update advances the timer, places the object and hands
 * the previous and new shares to _updateCallBackDel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Mover : MonoBehaviour {

	// data
	public class CallBack
	{
		public onDistCallBackDel callBackDel;
		public float dist;
		public bool falg;
		public CallBack(onDistCallBackDel del, float d)
		{
			callBackDel = del;
			dist = d;
			falg = false;
		}
	}

	// state
	public enum State
	{
		Idle_From,
		Idle_To,
		Moving_From,
		Moving_To
	}

	// effect
	public enum Effect
	{
		Normal,
		FastSlow,
		SlowFast,
	}

	// delegate
	public delegate void onDistCallBackDel ();

	// public
	public Effect forwardEffect;
	public Effect reverseEffect;
	public Vector3 from;
	public Vector3 to;
	public float totalTime = 0f;

	// local
	private State m_state = State.Idle_From;
	private float m_totalDist = 0f;
	private Vector3 m_direction;
	private float m_timer = 0f;
	private float m_travelDist = 0f;
	private List<CallBack> m_callBackDelListForward = new List<CallBack>();
	private List<CallBack> m_callBackDelListReverse = new List<CallBack>();

	// interface
	public State state
	{
		get{ return m_state; }
	}

	// register
	public void register (onDistCallBackDel del, float targetDistRate, bool isGoBack)
	{
		if (isGoBack)
		{
			m_callBackDelListReverse.Add(new CallBack(del, targetDistRate));
		}
		else
		{
			m_callBackDelListForward.Add(new CallBack(del, targetDistRate));
		}
	}

	// release
	public void release (onDistCallBackDel del)
	{
		// Removes every registration of the delegate from both lists, walking backwards so that
		// removals skip nothing.
		for (int i = m_callBackDelListForward.Count - 1; i >= 0; i--)
		{
			if (m_callBackDelListForward[i].callBackDel == del)
			{
				m_callBackDelListForward.Remove(m_callBackDelListForward[i]);
			}
		}

		for (int i = m_callBackDelListReverse.Count - 1; i >= 0; i--)
		{
			if (m_callBackDelListReverse[i].callBackDel == del)
			{
				m_callBackDelListReverse.Remove(m_callBackDelListReverse[i]);
			}
		}
	}

	// reset
	public void reset()
	{
		transform.localPosition = from;
		m_timer = 0f;
		m_travelDist = 0f;
		m_state = State.Idle_From;

		foreach (CallBack callBack in m_callBackDelListForward)
		{
			callBack.falg = false;
		}
		foreach (CallBack callBack in m_callBackDelListReverse)
		{
			callBack.falg = false;
		}
	}

	// show
	public void goTo()
	{
		if (m_state == State.Idle_To || m_state == State.Moving_To) {
			return;
		}

		m_direction = to - from;
		m_totalDist = m_direction.magnitude;
		m_direction.Normalize();
		
		// A nonzero travelled distance means a move is under way. Reversing keeps the object in
		// place by counting the distance left as already covered on the new path.
		if (m_travelDist > 0f)
		{
			switch (m_state)
			{
			case State.Moving_From:
				// For example, on a 10-unit path with 4 units covered going back, 6 units count as
				// covered toward to. With Normal easing the timer becomes 0.6 × totalTime.
				m_travelDist = m_totalDist - m_travelDist;

				switch (forwardEffect)
				{
				case Effect.Normal:
					m_timer = m_travelDist / m_totalDist * totalTime;
					break;
				case Effect.FastSlow:
					// For eased moves, the share passes through the matching _inverse function
					// before it is scaled by totalTime.
					m_timer = Func.curve_fastSlow_inverse(m_travelDist/m_totalDist, 1f) * totalTime;
					break;
				case Effect.SlowFast:
					m_timer = Func.curve_slowFast_inverse(m_travelDist/m_totalDist, 1f) * totalTime;
					break;
				}
				break;
			}
		}
		else
		{
			// A move that starts from rest clears falg, so every forward threshold can fire again.
			foreach (CallBack callBack in m_callBackDelListForward)
			{
				callBack.falg = false;
			}
		}

		m_state = State.Moving_To;
	}

	// hide
	public void goBack()
	{
		if (m_state == State.Idle_From || m_state == State.Moving_From) {
			return;
		}

		m_direction = from - to;
		m_totalDist = m_direction.magnitude;
		m_direction.Normalize();
		
		if (m_travelDist > 0f)
		{
			switch (m_state)
			{
			case State.Moving_To:
				m_travelDist = m_totalDist - m_travelDist;

				switch (reverseEffect)
				{
				case Effect.Normal:
					m_timer = m_travelDist / m_totalDist * totalTime;
					break;
				case Effect.FastSlow:
					m_timer = Func.curve_fastSlow_inverse(m_travelDist/m_totalDist, 1f) * totalTime;
					break;
				case Effect.SlowFast:
					m_timer = Func.curve_slowFast_inverse(m_travelDist/m_totalDist, 1f) * totalTime;
					break;
				}
				break;
			}
		}
		else
		{
			foreach (CallBack callBack in m_callBackDelListReverse)
			{
				callBack.falg = false;
			}
		}
		
		m_state = State.Moving_From;
	}
	
	void Start ()
	{

	}
	
	void Update ()
	{
		switch (m_state)
		{
		case State.Moving_From:
			{
				// Taking the share before advancing lets a threshold of 0 fire on a frame whose
				// previous share was 0.
				float oldDistFactor = _getTravelDistFactor(m_timer/totalTime, reverseEffect);

				m_timer += Time.deltaTime;
				float newDistFactor = 0f;

				// On arrival the share is forced to 1 and the position snapped to the end, so a
				// threshold of 1 fires on that frame.
				if (m_timer >= totalTime)
				{
					m_timer = 0f;
					m_travelDist = 0f;
					m_state = State.Idle_From;
					newDistFactor = 1f;
					transform.localPosition = from;
				}
				else
				{
					newDistFactor = _getTravelDistFactor(m_timer/totalTime, reverseEffect);
					m_travelDist = newDistFactor * m_totalDist;
					// The return trip measures its offset from to along the reversed direction.
					transform.localPosition = m_direction * m_travelDist + to;
				}

				_updateCallBackDel(true, oldDistFactor, newDistFactor);
			}
			break;

		case State.Moving_To:
			{
				float oldDistFactor = _getTravelDistFactor(m_timer/totalTime, forwardEffect);

				m_timer += Time.deltaTime;
				float newDistFactor = 0f;
				
				if (m_timer >= totalTime)
				{
					m_timer = 0f;
					m_travelDist = 0f;
					m_state = State.Idle_To;
					newDistFactor = 1f;
					transform.localPosition = to;
				}
				else
				{
					newDistFactor = _getTravelDistFactor(m_timer/totalTime, forwardEffect);
					m_travelDist = newDistFactor * m_totalDist;
					transform.localPosition = m_direction * m_travelDist + from;
				}

				_updateCallBackDel(false, oldDistFactor, newDistFactor);
			}
			break;
		}
	}

	// private
	private void _updateCallBackDel (bool isGoBack, float oldDistFactor, float newDistFactor)
	{
		// Thresholds of 0 and 1 can fire through the first two branches without setting falg. Any
		// other threshold fires when the new share first reaches it, and falg then blocks it until
		// reset, or until goTo or goBack starts from rest.
		if (isGoBack)
		{
			foreach (CallBack callBack in m_callBackDelListReverse)
			{
				if (callBack.dist == 0f && oldDistFactor == 0f)
				{
					callBack.callBackDel();
				}
				else if (callBack.dist == 1f && newDistFactor == 1f)
				{
					callBack.callBackDel();
				}
				else if (callBack.dist <= newDistFactor && callBack.falg == false)
				{
					callBack.callBackDel();
					callBack.falg = true;
				}
			}
		}
		else
		{
			foreach (CallBack callBack in m_callBackDelListForward)
			{
				if (callBack.dist == 0f && oldDistFactor == 0f)
				{
					callBack.callBackDel();
				}
				else if (callBack.dist == 1f && newDistFactor == 1f)
				{
					callBack.callBackDel();
				}
				else if (callBack.dist <= newDistFactor && callBack.falg == false)
				{
					callBack.callBackDel();
					callBack.falg = true;
				}
			}
		}
	}

	private float _getTravelDistFactor (float factor, Effect ef)
	{
		switch (ef)
		{
		case Effect.FastSlow:
			return Func.curve_fastSlow(factor, 1f);
		case Effect.SlowFast:
			return Func.curve_slowFast(factor, 1f);
		}
		return factor;
	}

	// Test
	public void test()
	{
		// From rest at from, or while moving toward from, it heads for to; otherwise it goes back.
		if (m_state == State.Idle_From || m_state == State.Moving_From)
		{
			goTo();
		}
		else
		{
			goBack();
		}
	}
}
