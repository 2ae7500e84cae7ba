/*
 * Two dropdowns with the same options select a range by index. The change handlers keep the from
 * index at or below the to index. value and desc join both selected texts with a comma, and
 * restore reads them back as two tokens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Args_DropdownRange : MonoBehaviour, IArgsInputter {
    public Dropdown uiFrom;
    public Dropdown uiTo;

    void Awake() {

    }

    /// <summary>
    /// Raising from above to pulls to up to the same index: from 3 with to 1 makes both 3.
    /// </summary>
    public void onFromValueChanged() {
        if(this.uiFrom.value > this.uiTo.value) {
            this.uiTo.value = this.uiFrom.value;
        }
    }

    /// <summary>
    /// Lowering to below from pulls from down to match it.
    /// </summary>
    public void onToValueChanged() {
        if(this.uiTo.value < this.uiFrom.value) {
            this.uiFrom.value = this.uiTo.value;
        }
    }

    public virtual bool check() {
        return true;
    }

    public virtual string config {
        set {
            // Expects at least two ';'-separated parts. The comma list before the first ';'
            // becomes the options of both dropdowns, so "1,2,3;a,b,c" gives the options 1, 2 and
            // 3.
            string[] strs = value.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            string[] valueArr = strs[0].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            string[] descArr = strs[1].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            this.uiFrom.ClearOptions();
            this.uiFrom.AddOptions(new List<string>(valueArr));
            this.uiTo.ClearOptions();
            this.uiTo.AddOptions(new List<string>(valueArr));
        }
    }

    public virtual string desc {
        get {
            return this.uiFrom.options[this.uiFrom.value].text + "," + this.uiTo.options[this.uiTo.value].text;
        }
    }

    public virtual string value {
        get {
            return this.uiFrom.options[this.uiFrom.value].text + "," + this.uiTo.options[this.uiTo.value].text;
        }
    }

    public void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        string value = argsQueue.Dequeue();
        int idx = -1;
        this.uiFrom.options.Find(opt => {
            bool isSame = opt.text == value;
            ++idx;
            return isSame;
        });
        this.uiFrom.value = idx;
        // A queue holding only one token restores only the from side.
        if(argsQueue.Count == 0) {
            return;
        }
        value = argsQueue.Dequeue();
        idx = -1;
        this.uiTo.options.Find(opt => {
            bool isSame = opt.text == value;
            ++idx;
            return isSame;
        });
        this.uiTo.value = idx;
    }
}
