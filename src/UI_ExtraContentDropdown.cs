using UnityEngine;
using UnityEngine.UI;

public class UI_ExtraContentDropdown : MonoBehaviour {
    public Dropdown uiDrop;
    public string ExtraContent;
	
	// Update is called once per frame
	void Update () {
        // The caption is rewritten every frame, so the extra line stays above the selected option
        // even after the dropdown resets the caption on a value change.
        uiDrop.captionText.text = ExtraContent + "\n" + uiDrop.options[uiDrop.value].text;
	}
}
