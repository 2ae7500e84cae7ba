/*
 * Shows pushed strings as floating copies of a text template that rise and are destroyed when
 * their lifetime runs out. Update counts each entry's timer down, moves live entries up by speed
 * per second and runs down a short merge window. push either spawns a new copy or, while that
 * window is open, appends to the newest one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_AutoTextRoller : MonoBehaviour
{
	// data
	public class TextData
	{
		public GameObject go;
		public Text text;
		public float timer;
	}

	// public
	public GameObject uiTextObj;
	public float time = 1f;
	public float speed = 50f;
	public float mergeTime = 0.2f;

	// private
	private List<TextData> m_textDataList = new List<TextData>();
	private float m_mergeTimer = 0f;

	// interface
	private void Start()
	{
	}

	private void Update ()
	{
		float frameTime = Time.deltaTime;

		// find ended
		for (int i = m_textDataList.Count-1; i >= 0; i--)
		{
			TextData data = m_textDataList[i];
			data.timer -= frameTime;
			if (data.timer <= 0f)
			{
				GameObject.Destroy(data.go);
				m_textDataList.Remove(data);
			}
			else
			{
				Vector3 pos = data.go.transform.localPosition;
				pos.y += speed * frameTime;
				data.go.transform.localPosition = pos;
			}
		}

		// merge timer
		if (m_mergeTimer > 0f)
		{
			m_mergeTimer -= frameTime;
			if (m_mergeTimer < 0f)
			{
				m_mergeTimer = 0f;
			}
		}
	}

	// push
	public void push (string text)
	{
		if (m_mergeTimer <= 0f)
		{
			_createNew (text);
		}
		else
		{
			// Merging appends three spaces and the text to the newest entry, without restarting
			// its timer or the merge window.
			if (m_textDataList.Count > 0)
			{
				Text lastText = m_textDataList [m_textDataList.Count - 1].text;
				lastText.text = lastText.text + "   " + text;
			}
			else
			{
				_createNew (text);
			}
		}
	}

	// clear
	public void clear()
	{
		m_mergeTimer = 0f;
		
		for (int i = m_textDataList.Count-1; i >= 0; i--)
		{
			TextData data = m_textDataList[i];
			GameObject.Destroy(data.go);
		}
		m_textDataList.Clear ();
	}

	// private
	private void _createNew (string text)
	{
		TextData data = new TextData();
		data.go = GameObject.Instantiate(uiTextObj);
		data.text = data.go.GetComponentInChildren<Text>();
		data.go.transform.SetParent(transform, false);
		data.text.text = text;
		data.timer = time;

		// Each new entry reopens the merge window, so pushes within mergeTime of it (0.2 s by
		// default) join its text.
		m_mergeTimer = mergeTime;
		
		m_textDataList.Add(data);
	}
}
