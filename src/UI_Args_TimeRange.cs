using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLogic;
using System.Collections.Generic;

/// <summary>
/// Four integer fields for from hour, from minute, to hour and to minute. Update clears any field
/// that is not an in-range integer every frame, and check only requires all four to be non-empty.
/// value lists the four texts separated by commas, desc shows them as hour:minute pairs, and
/// restore and set fill the fields in the same order.
/// </summary>
public class UI_Args_TimeRange : MonoBehaviour, IArgsInputter {
    public InputField uiFromHour;
    public InputField uiFromMinute;
    public InputField uiToHour;
    public InputField uiToMinute;

    /// <summary>
    /// Hours must be 0 to 23 and minutes 0 to 59. Text such as "24" or "ab" is cleared, not
    /// clamped.
    /// </summary>
    void Update() {
        if(this.uiFromHour.text != string.Empty) {
            int value;
            if(!int.TryParse(this.uiFromHour.text, out value) || value > 23 || value < 0) {
                this.uiFromHour.text = string.Empty;
            }
        }

        if(this.uiFromMinute.text != string.Empty) {
            int value;
            if(!int.TryParse(this.uiFromMinute.text, out value) || value > 59 || value < 0) {
                this.uiFromMinute.text = string.Empty;
            }
        }

        if(this.uiToHour.text != string.Empty) {
            int value;
            if(!int.TryParse(this.uiToHour.text, out value) || value > 23 || value < 0) {
                this.uiToHour.text = string.Empty;
            }
        }

        if(this.uiToMinute.text != string.Empty) {
            int value;
            if(!int.TryParse(this.uiToMinute.text, out value) || value > 59 || value < 0) {
                this.uiToMinute.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// The order of the two times is not compared, so 22:00 to 06:00 passes.
    /// </summary>
    public virtual bool check() {
        if(this.uiFromHour.text == string.Empty ||
            this.uiFromMinute.text == string.Empty ||
            this.uiToHour.text == string.Empty ||
            this.uiToMinute.text == string.Empty) {
            return false;
        }
        return true;
    }

    public virtual string config {
        set {

        }
    }

    /// <summary>
    /// Texts are used as typed, without padding: the fields 9, 5, 17 and 30 give "9:5,17:30" here
    /// and "9,5,17,30" as value.
    /// </summary>
    public virtual string desc {
        get {
            return this.uiFromHour.text + ":" + this.uiFromMinute.text + "," + this.uiToHour.text + ":" + this.uiToMinute.text;
        }
    }

    public virtual string value {
        get {
            return this.uiFromHour.text + "," + this.uiFromMinute.text + "," + this.uiToHour.text + "," + this.uiToMinute.text;
        }
    }

    /// <summary>
    /// Each token fills the next field until the queue runs out; fields without a token keep their
    /// text.
    /// </summary>
    public void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiFromHour.text = argsQueue.Dequeue();
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiFromMinute.text = argsQueue.Dequeue();
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiToHour.text = argsQueue.Dequeue();
        if(argsQueue.Count == 0) {
            return;
        }
        this.uiToMinute.text = argsQueue.Dequeue();
    }

    /// <summary>
    /// Sets all four fields directly. Update still clears any out-of-range value on the next frame.
    /// </summary>
    public void set(string fromH, string fromM, string toH, string toM) {
        this.uiFromHour.text = fromH;
        this.uiFromMinute.text = fromM;
        this.uiToHour.text = toH;
        this.uiToMinute.text = toM;
    }
}
