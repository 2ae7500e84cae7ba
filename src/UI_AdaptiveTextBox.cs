/*
 * Resizes a vertical text box to fit a list of text lines, keeping at least minHeight. Awake
 * ensures that a ContentSizeFitter and a VerticalLayoutGroup are present and configured. setText
 * replaces the Text children and raises a flag, and the next OnGUI sums their heights and pads the
 * bottom when the total falls short of minHeight.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The style of one line; the defaults are white, size 30.
/// </summary>
[System.Serializable]
public class UITextData
{
	public string text = string.Empty;
	public Color color = Color.white;
	public int fontSize = 30;
	public TextAlignment align;
}

public class UI_AdaptiveTextBox : MonoBehaviour
{
	/*** field ***/
	public int paddingLeft = 10;
	public int paddingRight = 10;
	public int paddingTop = 10;
	public int paddingBottom = 10;
	public int minHeight = 120;

	private RectTransform m_rt;
	private VerticalLayoutGroup m_layoutGroup;

	private bool m_needUpdateHeight;


	/*** property ***/
	public Vector2 sizeDelta
	{
		get
		{
			if (m_rt == null)
			{
				return new Vector2();
			}
			return m_rt.sizeDelta;
		}
	}


	/*** function ***/
	void Awake() {
		m_rt = GetComponent<RectTransform>();

		ContentSizeFitter f = GetComponent<ContentSizeFitter>();
		if (f == null)
		{
			f = gameObject.AddComponent<ContentSizeFitter>();
		}
		// can't dynamically change, don't trust
		f.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
		// Height follows the layout's preferred size, so changing the bottom padding changes the
		// box height.
		f.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

		m_layoutGroup = GetComponent<VerticalLayoutGroup>();
		if (m_layoutGroup == null) {
			m_layoutGroup = gameObject.AddComponent<VerticalLayoutGroup>();
		}
		m_layoutGroup.childForceExpandWidth = false;
		m_layoutGroup.childForceExpandHeight = true;
		// Padding is read once here; later changes to the padding fields only affect the bottom
		// value that _updateHeight sets.
		m_layoutGroup.padding = new RectOffset(paddingLeft, paddingRight, paddingTop, paddingBottom);
	}

	void OnGUI()
	{
		// Runs on every OnGUI call and keeps the box drawn after its siblings.
		transform.SetAsLastSibling();

		if (m_needUpdateHeight)
		{
			m_needUpdateHeight = false;
			_updateHeight();
		}
	}

	public void setWidth(float width)
	{
		m_rt.sizeDelta = new Vector2(width, m_rt.sizeDelta.y);
	}

	/// <summary>
	/// Each string gets the default UITextData style.
	/// </summary>
	public void setText(List<string> strs) {
		List<UITextData> data = new List<UITextData>();
		foreach(string str in strs)
		{
			UITextData d = new UITextData();
			d.text = str;
			data.Add(d);
		}
		setText(data);
	}

	public void setText(List<UITextData> tds)
	{
		// destroy pre texts
		Text[] beforeLis = GetComponentsInChildren<Text>();
		// All Text children are destroyed, including any that are not part of the new list.
		foreach (Text t in beforeLis)
		{
			Destroy(t.gameObject);
		}

		for (int i = 0; i < tds.Count; ++i)
		{
			UITextData td = tds[i];
			
			// Each line is anchored to the top edge and stretched across the width, so it wraps
			// within the box and grows downward.
			Text text = PrefabFactory.instance.create<Text>(DataPathManager.resPrefabLoadPath + "UI/Text");
			text.rectTransform.anchorMin = new Vector2(0, 1);
			text.rectTransform.anchorMax = new Vector2(1, 1);
			text.rectTransform.pivot = new Vector2(0.5f, 1);
			
			text.fontSize = td.fontSize;
			text.color = td.color;
			text.text = td.text;
			text.horizontalOverflow = HorizontalWrapMode.Wrap;
			text.verticalOverflow = VerticalWrapMode.Overflow;
			// Only the horizontal alignment is mapped, and it is always placed in the upper row.
			switch (td.align)
			{
			case TextAlignment.Center: text.alignment = TextAnchor.UpperCenter; break;
			case TextAlignment.Left: text.alignment = TextAnchor.UpperLeft; break;
			case TextAlignment.Right: text.alignment = TextAnchor.UpperRight; break;
			}
			
			text.rectTransform.SetParent(transform, false);
		}

		// The height pass waits for OnGUI, so several setText calls in one frame lead to a single
		// recalculation.
		m_needUpdateHeight = true;
	}

	private void _updateHeight()
	{
		// get total length
		Text[] lis = GetComponentsInChildren<Text>();
		float totalH = 0;
		foreach(Text t in lis)
		{
			totalH += t.preferredHeight;
		}
		// Adds padding and spacing to the summed heights.
		totalH += paddingTop + paddingBottom;
		// Spacing applies between lines only, so n lines add n-1 gaps.
		if (lis.Length > 1)
		{
			totalH += m_layoutGroup.spacing * (lis.Length - 1);
		}
		// With lines of 40 and 30, padding 10 and 10, and spacing 5, the total is 95, below 120,
		// so the bottom padding becomes 10 + 25 + 1 = 36.
		if (totalH < minHeight)
		{
			// resize bottom padding
			m_layoutGroup.padding.bottom = paddingBottom + (int)(minHeight - totalH) + 1;
		}
		else
		{
			// init bottom padding
			m_layoutGroup.padding.bottom = paddingBottom;
		}
		// Asks the layout to rebuild with the new padding.
		LayoutRebuilder.MarkLayoutForRebuild(m_rt);
	}
}
