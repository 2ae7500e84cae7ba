/*
 * Pages through pageList on clicks, raising onTurnPageEvent with the index being left and
 * onEndedEvent after the last page has gone. The click handler only arms timers and page
 * references, and Update consumes them: m_inTimer drives the next page's slide out to the right
 * and back into its saved place, and m_outTimer drives the alpha fade of the page being left
 * before it is deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UI_Book : MonoBehaviour
{
	// delegate
	public delegate void onEnded ();
	public event onEnded onEndedEvent;

	public delegate void onTurnPage (int idx);
	public event onTurnPage onTurnPageEvent;

	// public
	public bool pageLock = false;
	public float turnPageTime = 1f;
	public float pageFadeOutTime = 0.5f;
	public float fadeOutDelayTime = 0.5f;
	public float turnDist = 30f;
	public List<RectTransform> pageList = new List<RectTransform>();

	// local
	private int m_currentIdx = 0;
	private float m_inTimer = 0f;
	private float m_outTimer = 0f;
	private RectTransform m_inPage;
	private RectTransform m_outPage;
	private Vector3 m_inPagePos;

	// interface
	private void Awake()
	{
		m_currentIdx = 0;
		foreach (RectTransform page in pageList)
		{
			EventTriggerListener.Get(page.gameObject).onClick += _onPageClicked;
		}
	}
	
	// Update is called once per frame
	private void Update ()
	{
		float frameTime = Time.deltaTime;

		// in
		if (m_inTimer > 0f) {
			m_inTimer -= frameTime;
			if (m_inTimer <= 0f) {
				m_inTimer = 0f;
				m_inPage.localPosition = m_inPagePos;
				m_inPage = null;
			} else {

				// out delay time
				if (m_inTimer >= fadeOutDelayTime) {
					m_outTimer = pageFadeOutTime;
				}

				// turn page
				float halfTime = turnPageTime * 0.5f;
				if (m_inTimer < halfTime) {
					float percent = m_inTimer / halfTime;
					m_inPage.localPosition = (Func.curve_slowFast(percent, 1f)) * turnDist * Vector3.right + m_inPagePos;
				}
				else {
					float percent = (m_inTimer - halfTime) / halfTime;
					m_inPage.localPosition = (Func.curve_fastSlow(percent, 1f)) * turnDist * Vector3.left + m_inPagePos + turnDist * Vector3.right;
				}
			}
		}

		// out
		if (m_outTimer > 0f) {
			m_outTimer -= frameTime;
			if (m_outTimer <= 0f) {
				m_outTimer = 0f;
				Func.setAlpha(0f, m_outPage.gameObject);
				m_outPage.gameObject.SetActive(false);
				m_outPage = null;
				if (m_currentIdx >= pageList.Count) {
					_onEnd();
				}
			} else {
				Func.setAlpha(m_outTimer / pageFadeOutTime, m_outPage.gameObject);
			}
		}
		else if (m_outPage != null) {
			if (m_inTimer == 0f) {
				Func.setAlpha(0f, m_outPage.gameObject);
				m_outPage.gameObject.SetActive(false);
				m_outPage = null;
				if (m_currentIdx >= pageList.Count) {
					_onEnd();
				}
			}
		}

	}

	// private
	private void _onEnd()
	{
		if (onEndedEvent != null) {
			onEndedEvent ();
		}
	}

	private void _onPageClicked()
	{
		if (pageLock == true) {
			return;
		}

		if (m_currentIdx >= pageList.Count) {
			return;
		}

		// lock
		if (turnPageTime > 0.1f && m_inTimer > 0.05f) {
			return;
		}

		if (onTurnPageEvent != null) {
			onTurnPageEvent (m_currentIdx);
		}

		m_outPage = pageList [m_currentIdx];
		m_currentIdx ++;
		// Past the last page nothing slides in, so only the fade runs, and Update raises
		// onEndedEvent when it ends.
		if (m_currentIdx >= pageList.Count)
		{
			m_outTimer = pageFadeOutTime;
			m_inTimer = 0f;
			m_inPage = null;
		}
		else
		{
			m_inTimer = turnPageTime;
			m_inPage = pageList [m_currentIdx];
			m_inPagePos = m_inPage.transform.localPosition;
			
			// A delay of zero, or one longer than the turn, starts the fade immediately. Otherwise
			// Update starts it during the slide.
			if (fadeOutDelayTime == 0f || fadeOutDelayTime > turnPageTime) {
				m_outTimer = pageFadeOutTime;
			}
		}
	}
}
