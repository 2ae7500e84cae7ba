/*
 * A button for one action option: set shows the action's name, select and deselect toggle a
 * heartbeat animation and report whether the state changed, and onClicked passes this option to
 * every subscriber, which GameUI_ActionGroup provides for each button it creates.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI_ActionOption : MonoBehaviour {
    public delegate void onClickedDel (GameUI_ActionOption actOpt);

    public Text uiTextName;
    public Text uiTextCondition;

    public ActionOption actOpt { get { return m_act; } }

    public event onClickedDel onClickedEvent;

    private UI_Heartbeat uiHeartbeat;
    private ActionOption m_act;
    private bool m_select;

    private void Awake() {
        uiHeartbeat = GetComponent<UI_Heartbeat> ();
    }

    public void set(ActionOption ao) {
        // 设置标签内容
        m_act = ao;
        uiTextName.text = ao.name;
    }

    /// <summary>
    /// Returns false without touching the heartbeat when already selected; deselect mirrors this
    /// for the unselected state.
    /// </summary>
    public bool select() {
        if (m_select) {
            return false;
        }

        m_select = true;
        uiHeartbeat.play = true;
        return true;
    }

    public bool deselect() {
        if (!m_select) {
            return false;
        }

        m_select = false;
        uiHeartbeat.play = false;
        return true;
    }

    public void onClicked() {
        if (onClickedEvent != null) {
            onClickedEvent (this);
        }
    }
}
