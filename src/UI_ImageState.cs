/*
 * Tints the object with colorList[state], clamping state to the last entry and reapplying the
 * colour only when state changes. Start resets it to entry 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

[SerializeField]
public class UI_ImageState : MonoBehaviour
{
	// data
	public uint state = 0;
	public static class State { public const uint Off = 0, On = 1; }
	public List<Color> colorList = new List<Color>();

	// local
	uint m_curState = 0;

	// Use this for initialization
	void Start ()
	{
		state = m_curState = 0;
		if (colorList.Count > 0) {
			Func.setColor(colorList[0], gameObject);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// For example, state 5 with three colours becomes 2.
		if (state >= colorList.Count) {
			state = (uint)(colorList.Count - 1);
		}

		if (state != m_curState) {
			m_curState = state;
			Func.setColor(colorList[(int)m_curState], gameObject);
		}
	}
}
