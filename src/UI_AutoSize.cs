/*
 * On every OnGUI call, sets this rect's width and/or height to target's size plus padding.
 */
using UnityEngine;
 
public class UI_AutoSize : MonoBehaviour
{
	/*** field ***/
	public bool autoWidth = true;
	public bool autoHeight = true;
	
	public float paddingWidth;
	public float paddingHeight;

	public RectTransform target;

	// inner link
	private RectTransform m_rectTf;
	
	void Awake() {
		m_rectTf = GetComponent<RectTransform>();
	}
	
	void OnGUI() {
		if (m_rectTf == null) {
			return;
		}

		// The axes that are turned off keep their current size.
		Vector2 size = m_rectTf.sizeDelta;
		if (autoWidth) {
			size.x = target.sizeDelta.x + paddingWidth;
		}
		if (autoHeight) {
			size.y = target.sizeDelta.y + paddingHeight;
		}
		m_rectTf.sizeDelta = size;
	}
}
