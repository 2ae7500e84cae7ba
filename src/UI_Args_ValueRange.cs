/*
 * Two text fields for a from/to range that share the contentType set on the component. value and
 * desc are "from,to", and restore reads two tokens in that order.
 */
using UnityEngine;
using System.Collections;
using GameLogic;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Args_ValueRange : MonoBehaviour, IArgsInputter {
    public InputField uiFrom;
    public InputField uiTo;
    public InputField.ContentType contentType;

    void Awake() {
        this.uiFrom.contentType = contentType;
        this.uiTo.contentType = contentType;
    }

    public virtual bool check() {
        if(uiFrom.text == string.Empty || uiTo.text == string.Empty) {
            return false;
        }
        // Order is checked only for numeric content types; for other types any two non-empty texts
        // pass. Both texts parse as doubles, so "10" and "9.5" are compared as numbers and fail
        // because 10 > 9.5.
        if(this.contentType == InputField.ContentType.DecimalNumber || this.contentType == InputField.ContentType.IntegerNumber) {
            if(double.Parse(uiFrom.text) > double.Parse(uiTo.text)) {
                return false;
            }
        }
        return true;
    }

    public virtual string config {
        set {

        }
    }

    public virtual string desc {
        get {
            return this.uiFrom.text + "," + this.uiTo.text;
        }
    }

    public virtual string value {
        get {
            return this.uiFrom.text + "," + this.uiTo.text;
        }
    }

    public void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiFrom.text = argsQueue.Dequeue();
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiTo.text = argsQueue.Dequeue();
    }
}
