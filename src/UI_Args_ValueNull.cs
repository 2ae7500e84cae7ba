/// <summary>
/// 该组件值可以为空，如果为空，就把值设为-1
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Optional value field where empty text stands for "-1". value and desc report "-1" when the field
/// is empty, and restore turns a stored "-1" back into empty text.
/// </summary>
public class UI_Args_ValueNull : UI_Args_InputField {
    /// <summary>
    /// Starts empty, so it reports -1.
    /// </summary>
    void Awake() {
        this.uiInput.text = string.Empty;
    }

    /// <summary>
    /// Always passes, because an empty field is a valid state here.
    /// </summary>
    public override bool check() {
        return true;
    }

    public override string desc {
        get {
            return uiInput.text == string.Empty ? "-1" : uiInput.text;
        }
    }

    public override string value {
        get {
            return uiInput.text == string.Empty ? "-1" : uiInput.text;
        }
    }

    public override void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        uiInput.text = argsQueue.Dequeue();
        if(this.uiInput.text == "-1") {
            this.uiInput.text = string.Empty;
        }
    }
}
