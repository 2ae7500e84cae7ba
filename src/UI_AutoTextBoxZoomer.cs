/*
 * Grows the parent rect to fit this object's Text. In vertical mode the parent keeps its starting
 * height for up to minHCount lines and adds intervalHeight for each extra line. In horizontal mode
 * the width tracks the text's preferred width plus intervalWidth on every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_AutoTextBoxZoomer : MonoBehaviour
{
	/*** field ***/
	public bool vertical;
	public float intervalWidth;
	public float intervalHeight;
	public int minHCount;

	// inner link
	private int m_lastHCount;
	private Text m_uiText;
	private RectTransform m_parentRt;
	private RectTransform m_rt;

	private float m_defaultParentH;


	/*** function ***/
	void Awake()
	{
		m_uiText = GetComponent<Text>();
		m_parentRt = transform.parent == null ? null : transform.parent.GetComponent<RectTransform>();
		m_rt = GetComponent<RectTransform>();

		// Starting at minHCount means that a text already at that line count leaves the parent's
		// current height in place.
		m_lastHCount = minHCount;
		m_defaultParentH = m_parentRt.sizeDelta.y;

		OnGUI();
	}

	void Update()
	{
		Vector2 v = m_parentRt.sizeDelta;
		if (vertical)
		{
			// The line count is the preferred height over intervalHeight, truncated; with
			// intervalHeight 30, minHCount 2 and a height of 125, c is 4 and the parent becomes
			// its default height plus 60.
			int c = (int)(m_uiText.preferredHeight / intervalHeight);
			if (m_lastHCount != c)
			{
				m_lastHCount = c;
				if (c < minHCount)
				{
					m_lastHCount = minHCount;
					v.y = m_defaultParentH;
				}
				else
				{
					v.y = m_defaultParentH + (c - minHCount) * intervalHeight; // 留空
				}
			}
		}
		else
		{
			// Horizontal mode recomputes the width on every frame, with no change check.
			v.x = m_uiText.preferredWidth + intervalWidth;
		}

		m_parentRt.sizeDelta = v;
	}

	void OnGUI()
	{
	}
}
