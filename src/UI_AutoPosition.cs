/*
 * On every OnGUI call, places this rect along one axis beside targetObj, from the target's local
 * position and size and moved by offset. It does nothing while the target is null, and it keeps
 * the other axis unchanged.
 */
using UnityEngine;

public class UI_AutoPosition : MonoBehaviour
{
	/*** type ***/
	public enum Mode
	{
		Horizontal,
		Vertical,
	}

	/*** field ***/
	public Mode mode = Mode.Vertical;
	public bool reverse;
	public RectTransform targetObj;
	public float offset; // 越大，越贴近准备绑定物件
	
	// inner link
	private RectTransform m_rectTf;


	/*** function ***/
	void Awake() {
		m_rectTf = GetComponent<RectTransform>();
	}

	void OnGUI() {
		if (targetObj == null) {
			return;
		}

		if (reverse) { // 反向对齐
			if (mode == Mode.Vertical) {
				m_rectTf.localPosition = new Vector3(m_rectTf.localPosition.x, targetObj.localPosition.y + targetObj.sizeDelta.y - offset, 0);
			} else {
				m_rectTf.localPosition = new Vector3(targetObj.localPosition.x + targetObj.sizeDelta.x - offset, m_rectTf.localPosition.y, 0);
			}
		} else { // 正常对齐
			if (mode == Mode.Vertical) {
				// With a target at y -50, height 100 and offset 20, this gives y = 50 - 100 + 20 =
				// -30, while the reverse branch gives -50 + 100 - 20 = 30.
				m_rectTf.localPosition = new Vector3(m_rectTf.localPosition.x, -targetObj.localPosition.y - targetObj.sizeDelta.y + offset, 0);
			} else {
				m_rectTf.localPosition = new Vector3(-targetObj.localPosition.x - targetObj.sizeDelta.x + offset, m_rectTf.localPosition.y, 0);
			}
		}
	}
}
