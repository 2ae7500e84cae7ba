/*
 * Fades the object in, waits, then scrolls rollObject upward until it has moved by its height
 * minus the root canvas height. A click on it fades it out and destroys it. m_state steps through
 * 0 for fade-in, 1 for the wait, 2 for scrolling and 3 for fade-out.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ScreenRoller : MonoBehaviour {
	
	// public
	public RectTransform rollObject;
	public float rollSpeed = 100f;
	public float waitRollTime = 0.5f;
	public float fadeInTime = 0.5f;
	public float fadeOutTime = 0.7f;
	
	// local
	private CanvasGroup m_canvasGroup;
	private float m_waitTimer = 0f;
	private float m_fadeInTimer = 0f;
	private float m_fadeOutTimer = 0f;
	private int m_state = 0;
	private float m_curDistance = 0f;
	private float m_maxDistance = 0f;

	// Use this for initialization
	private void Awake ()
	{
		if (rollObject == null) {
			rollObject = GetComponent<RectTransform>();
		}
		m_canvasGroup = gameObject.GetComponent<CanvasGroup>();
		if (m_canvasGroup == null) {
			m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		// Starts transparent so that state 0 fades in from nothing.
		m_canvasGroup.alpha = 0f;

		EventTriggerListener.Get(rollObject.gameObject).onClick += onClicked;
	}

	private void Start ()
	{

	}

	private void _updateMaxDistance ()
	{
		// find canvas
		Canvas rootCanvas = null;
		// Searches from this object upward, itself included, for the nearest Canvas.
		for (Transform parent = transform; parent != null; parent = parent.parent) {
			rootCanvas = parent.GetComponent<Canvas>();
			if (rootCanvas != null) {
				break;
			}
		}

		// For example, a roll 3000 high in a canvas 1920 high can scroll 1080 units.
		m_maxDistance = rollObject.sizeDelta.y - rootCanvas.GetComponent<RectTransform> ().sizeDelta.y;
	}

	// Update is called once per frame
	private void Update ()
	{
		// Worked out on the first Update. A result of exactly 0 is worked out again every frame.
		if (m_maxDistance == 0f) {
			_updateMaxDistance();
		}

		float frameTime = Time.deltaTime;
		switch (m_state)
		{
		case 0:
		{
			m_fadeInTimer += frameTime;
			if (m_fadeInTimer >= fadeInTime) {
				m_fadeInTimer = 0f;
				m_state = 1;
				m_canvasGroup.alpha = 1f;
			}
			else {
				m_canvasGroup.alpha = m_fadeInTimer/fadeInTime;
			}
		}
		break;
		case 1:
		{
			m_waitTimer += frameTime;
			if (m_waitTimer >= waitRollTime) {
				m_waitTimer = 0f;
				m_state = 2;
			}
		}
		break;
		case 2:
		{
			// Once the cap is reached, it stays here until a click.
			if (m_curDistance == m_maxDistance) {
				return;
			}

			m_curDistance += rollSpeed * frameTime;
			if (m_curDistance >= m_maxDistance) {
				m_curDistance = m_maxDistance;
			}
			rollObject.localPosition = new Vector3(rollObject.localPosition.x, m_curDistance, 1f);
		}
		break;
		case 3:
		{
			m_fadeOutTimer += frameTime;
			if (m_fadeOutTimer >= fadeOutTime) {
				m_fadeOutTimer = 0f;
				m_canvasGroup.alpha = 0f;
				GameObject.Destroy(gameObject);
			}
			else {
				m_canvasGroup.alpha = 1f - m_fadeOutTimer/fadeOutTime;
			}
		}
		break;
		}
	}

	public void onClicked()
	{
		// A click from any state goes straight to the fade-out, which starts from full alpha.
		m_state = 3;
	}
}
