using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A two-sided switch: value 0 is the left side, 1 the right side; each click flips it.
/// </summary>
public class UI_SwitchButton : MonoBehaviour {

    public Text uiLeftText;
    public Text uiRightText;

    public delegate void onClickedDel();
    public event onClickedDel onClickedEvent;

    private int m_value;

    public int value {
        get { return m_value; }
        set { m_value = value; }
    }

    public string leftText {
        get { return uiLeftText.text; }
        set { uiLeftText.text = value; }
    }

    public string rightText {
        get { return uiRightText.text; }
        set { uiRightText.text = value; }
    }

    public void onClicked() {
        m_value = 1 - m_value;
        if (onClickedEvent != null) {
            onClickedEvent();
        }
    }
}
