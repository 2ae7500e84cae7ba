/*
 * Each frame copies the toggle's state into a label: the true text and colour while it is on, the
 * false ones otherwise, so the label follows changes from any source.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ExtraContentToggle : MonoBehaviour {
    public Toggle uiToggle;
    public string BoolTrueText;
    public string BoolFalseText;
    public Text uiBoolText;
    public Color BoolTrueColor;
    public Color BoolFalseColor;

	
    void Update () {
        if (uiToggle.isOn) {
            uiBoolText.text = BoolTrueText;
            uiBoolText.color = BoolTrueColor;
            
        } else {
            uiBoolText.text = BoolFalseText;
            uiBoolText.color = BoolFalseColor;
        }
	}
}
