/*
 * A single tab button whose name is the text of its label, with select and deselect animations
 * chosen by side. Clicks are passed on through onClickedEvent, which GameUI_TabGroup handles in
 * onTabClicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_TabOption : MonoBehaviour
{
	/*** field ***/
	// inner link
	private bool m_select;
	private bool m_isLeft;
	private Animator m_anim;
	
	// outer link
	public Text uiTextName;
	

	/*** event ***/
	public delegate void onClickedDel(GameUI_TabOption tabOpt);
	public event onClickedDel onClickedEvent;


	/*** property ****/
	public string tabName
	{
		get
		{
			return uiTextName.text;
		}
	}


	/*** function ***/
	void Awake() {
		m_anim = GetComponent<Animator>();
	}

	public void set(string text, bool isLeft) {
		uiTextName.text = text;
		m_isLeft = isLeft;
	}

	/// <summary>
	/// Returns false, and plays no animation, when the tab is already selected.
	/// </summary>
	public bool select() {
		if (m_select) {
			return false;
		}
		m_select = true;

		// The side comes from isLeft, which was given to set.
		if (m_isLeft)
		{
			m_anim.Play("TabOption_LeftSelect");
		}
		else
		{
			m_anim.Play("TabOption_RightSelect");
		}
		return true;
	}

	public bool deselect() {
		if (!m_select) {
			return false;
		}
		m_select = false;

		if (m_isLeft)
		{
			m_anim.Play("TabOption_LeftDeselect");
		}
		else
		{
			m_anim.Play("TabOption_RightDeselect");
		}
		return true;
	}

	public void onClicked()
	{
		// Passes this tab to the subscriber, which is GameUI_TabGroup.onTabClicked for tabs that
		// it creates.
		if (onClickedEvent != null) {
			onClickedEvent(this);
		}
	}
}
