/*
 * Shows the continue text once the fade controller on the same object has finished its hold time
 * but is still in Stay.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStartTips : MonoBehaviour
{
	/*** field ***/
	public Text m_continueText;

	private UIFadeInOutController m_fadeInOut;


	/*** function ***/
	void Start()
	{
		m_fadeInOut = GetComponent<UIFadeInOutController>();
	}

	void Update()
	{
		// Without autoPlay the controller stays in this state until it is clicked, so the text
		// stays up until then.
		if (!m_continueText.isActiveAndEnabled &&
		    m_fadeInOut.state == UIFadeInOutController.State.Stay &&
		    m_fadeInOut.timer >= m_fadeInOut.stayTime)
		{
			m_continueText.gameObject.SetActive(true);
		}
	}
}
