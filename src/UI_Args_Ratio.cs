/*
 * Percentage field that starts at 100. Update puts "0" into an emptied field every frame, and desc
 * adds "%".
 */
using UnityEngine;
using GameLogic;
using UnityEngine.UI;

public class UI_Args_Ratio : UI_Args_InputField {
    void Awake() {
        this.uiInput.text = "100";
    }

    void Update() {
        if(this.uiInput.text == string.Empty) {
            this.uiInput.text = "0";
        }
    }

    public override string desc {
        get {
            return this.uiInput.text + "%";
        }
    }
}
