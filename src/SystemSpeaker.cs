/*
 * Shows one message, then destroys its own game object once a display time runs out. The time is
 * the message length times a per-character speed from system config, with a configured minimum.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemSpeaker : MonoBehaviour
{
    public Text uiSpeakText;

    private float m_speakTimer;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The timer starts at zero, so say must be called before the first Update or the object is
        // destroyed at once.
        m_speakTimer -= Time.deltaTime;
        if (m_speakTimer <= 0)
        {
            Destroy(this.gameObject);
        }
    }

    public void say(string text)
    {
        GameWorldManager.SystemConfig systemConfig = GameWorldManager.instance.system;
        // For example, 20 characters at 0.1 each give 2 seconds, raised to the minimum if that is
        // higher.
        m_speakTimer = text.Length * systemConfig.characterTalkSpeed;
        if (m_speakTimer < systemConfig.characterTalkMinTime)
        {
            m_speakTimer = systemConfig.characterTalkMinTime;
        }
        uiSpeakText.text = text;
    }
}
