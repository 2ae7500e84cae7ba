/*
 * Two integer fields for a percentage range, both starting at 100. Update corrects them every
 * frame, and check requires both to parse with from not above to. value joins them with a comma,
 * and desc does the same but adds "%" to each.
 */
using UnityEngine;
using System.Collections;
using GameLogic;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Args_RatioRange : MonoBehaviour, IArgsInputter {
    public InputField uiFrom;
    public InputField uiTo;

    void Awake() {
        this.uiFrom.contentType = InputField.ContentType.IntegerNumber;
        this.uiTo.contentType = InputField.ContentType.IntegerNumber;
        this.uiFrom.text = "100";
        this.uiTo.text = "100";
    }

    /// <summary>
    /// Empty fields become "0" first, so the parse below usually succeeds.
    /// </summary>
    void Update() {
        if(this.uiFrom.text == string.Empty) {
            this.uiFrom.text = "0";
        }
        if(this.uiTo.text == string.Empty) {
            this.uiTo.text = "0";
        }
        int from, to;
        if(!int.TryParse(this.uiFrom.text, out from) || !int.TryParse(this.uiTo.text, out to)) {
            return;
        }

        // The comparison uses this frame's parsed to value. With from 120 and to 150, to becomes
        // 100 now and from becomes 100 on the next frame.
        if(to > 100) {
            this.uiTo.text = "100";
        }
        if(from > to) {
            this.uiFrom.text = this.uiTo.text;
        }
    }

    public virtual bool check() {
        int from, to;
        if(!int.TryParse(uiFrom.text, out from) || !int.TryParse(uiTo.text, out to) || from > to) {
            return false;
        }
        return true;
    }

    public virtual string config {
        set {

        }
    }

    public virtual string desc {
        get {
            return this.uiFrom.text + "%," + this.uiTo.text + "%";
        }
    }

    public virtual string value {
        get {
            return this.uiFrom.text + "," + this.uiTo.text;
        }
    }

    /// <summary>
    /// Stops after the first token when only one is queued, leaving to unchanged.
    /// </summary>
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
