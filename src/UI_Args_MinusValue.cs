/*
 * Holds a magnitude and reports it as a negative number. value adds a leading "-", and restore
 * removes every "-", so "-5" restores as 5 and reports "-5" again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_Args_MinusValue : UI_Args_InputField {
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {
    }

    public override string value {
        get {
            return "-" + uiInput.text;
        }
    }

    public override void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiInput.text = argsQueue.Dequeue().Replace("-", string.Empty);
    }
}
