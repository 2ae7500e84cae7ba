/*
 * Pulses the scale between minScale and maxScale while play is true, and restores the original
 * scale when stopped. Update mirrors the play flag into start or stop. Each beat of 1/speed
 * seconds grows for the zoomInOutRatio share of the beat and shrinks for the rest.
 */
using UnityEngine;
using System;

public class UI_Heartbeat : MonoBehaviour {

	// public
	public bool play = false;
	public float minScale = 0.8f;
	public float maxScale = 1.2f;
	public float speed = 2f;
	public float zoomInOutRatio = 0.6f;

	// local
	private bool m_isPlaying = false;
	private Vector3 m_defaultScale;
	private float m_time = 0f;
	private float m_timer = 0f;
	
	// interface
	void Start () {
		m_defaultScale = transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
	
		if (play != m_isPlaying)
		{
			if (play)
			{
				start();
			}
			else
			{
				stop();
			}
		}

		if (m_isPlaying)
		{
			// With speed 2 a beat lasts 0.5 s. At ratio 0.6 it grows for 0.3 s and shrinks for 0.2
			// s.
			m_time = 1f / speed;
			m_timer += Time.deltaTime;
			if (m_timer >= m_time)
			{
				m_timer = 0f;
				_setScale(minScale);
			}
			else
			{
				float tempPercent = m_timer / m_time;
				if (tempPercent < zoomInOutRatio)
				{
					float percent = tempPercent / zoomInOutRatio;
					percent = Func.curve_fastSlow(percent, 1f);
					_setScale(percent * (maxScale-minScale) + minScale);
				}
				else
				{
					float percent = (tempPercent - zoomInOutRatio) / (1f - zoomInOutRatio);
					percent = Func.curve_slowFast(percent, 1f);
					_setScale(maxScale - percent * (maxScale-minScale));
				}
			}
		}
	}

	// start
	public void start()
	{
		if (m_isPlaying) {
			return;
		}

		play = m_isPlaying = true;
		m_timer = 0f;
		_setScale(minScale);
	}

	// stop
	public void stop()
	{
		if (m_isPlaying == false) {
			return;
		}

		play = m_isPlaying = false;
		transform.localScale = m_defaultScale;
	}

	// private
	private void _setScale(float scale)
	{
		// Z is always set to 1, whatever the saved default scale was.
		transform.localScale = new Vector3(scale, scale, 1f);
	}
}
