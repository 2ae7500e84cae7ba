/*
 * Shows a think image in a box, loaded by name from the Sprites/Think resource path, and can hide
 * it again after a countdown that halts while the game is paused. An empty m_current means no
 * image is shown, and Update does nothing then.
 */
using UnityEngine;
using UnityEngine.UI;

public class Thinker : MonoBehaviour {
    public RectTransform thinkBox;
    public Image thinkImage;
    private float m_timer = 0;
    private string m_current = string.Empty;

    void Awake() {
    }
	void Update () {
        if (m_current == string.Empty || GameWorldManager.instance.system.pause) {
            return;
        }

        // A timer of zero means the box stays up until closeThinkBox is called.
        if (m_timer > 0) {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0) {
                closeThinkBox();
            }
        }
	}

    public void openThinkBox(string thinkImageName, float time = 0) {
        // Set before the same-name check, so reopening the image already shown with a time
        // restarts its countdown.
        if (time > 0) {
            m_timer = time;
        }

        if (m_current == thinkImageName) {
            return;
        }

        Sprite target = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/Think/" + thinkImageName);
        // On a missing sprite the current box is left as it was.
        if( target == null) {
            Debug.Log("Not found think image! :" + thinkImageName);
            return;
        }

        m_current = thinkImageName;
        thinkImage.sprite = target;
        thinkBox.gameObject.SetActive(true);
    }

    public void closeThinkBox() {
        m_timer = 0;
        m_current = string.Empty;
        thinkImage.sprite = null;
        thinkBox.gameObject.SetActive(false);
    }
}
