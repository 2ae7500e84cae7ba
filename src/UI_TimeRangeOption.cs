/*
 * Wraps the required UI_Args_TimeRange component. Its value is the component's text when valid and
 * an empty string otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(UI_Args_TimeRange))]
public class UI_TimeRangeOption : MonoBehaviour
{
    UI_Args_TimeRange m_argsTimeRange;

    public string value
    {
        get
        {
            if (m_argsTimeRange.check())
            {
                return m_argsTimeRange.value;
            }
            return string.Empty;
        }
    }

    public UI_Args_TimeRange argsTimeRange { get { return m_argsTimeRange; } }

    void Awake()
    {
        // Cached in Awake, so argsTimeRange can be used right after Instantiate, as
        // UI_TimeRangeManager.setValue does.
        m_argsTimeRange = GetComponent<UI_Args_TimeRange>();
    }

    void Update()
    {

    }

    public bool check()
    {
        return m_argsTimeRange.check();
    }

    /// <summary>
    /// The call inside has an argument, so it reaches Unity's Object.Destroy for the whole
    /// GameObject.
    /// </summary>
    public void Destroy()
    {
        Destroy(gameObject);
    }
}
