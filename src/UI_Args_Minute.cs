using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class UI_Args_Minute : UI_Args_InputField {
    // Use this for initialization
    void Awake() {
        this.uiInput.contentType = InputField.ContentType.IntegerNumber;
    }

    // Update is called once per frame
    void Update() {
        if(this.uiInput.text != string.Empty) {
            int value;
            if(!int.TryParse(this.uiInput.text, out value) || value > 59 || value < 0) {
                this.uiInput.text = string.Empty;
            }
        }
    }
}
