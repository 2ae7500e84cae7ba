/*
 * Fills a dropdown from a comma-separated config and reports the selected option's text as both
 * value and desc. restore selects the option whose text matches the stored token.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_Args_Dropdown : MonoBehaviour, IArgsInputter {
    public Dropdown uiDropdown;

    void Awake() {

    }

    public virtual bool check() {
        return true;
    }

    public virtual string config {
        set {
            // Empty entries are dropped, so "a,,b" gives two options.
            string[] strs = value.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            this.uiDropdown.ClearOptions();
            this.uiDropdown.AddOptions(new List<string>(strs));
        }
    }

    public virtual string desc {
        get {
            return this.uiDropdown.options[this.uiDropdown.value].text;
        }
    }

    public virtual string value {
        get {
            return this.uiDropdown.options[this.uiDropdown.value].text;
        }
    }

    public virtual void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        string value = argsQueue.Dequeue();
        int idx = -1;
        // Find stops at the first match, so idx counts the options visited and ends at the
        // matching option's index.
        this.uiDropdown.options.Find(opt => {
            bool isSame = opt.text == value;
            ++idx;
            return isSame;
        });
        this.uiDropdown.value = idx;
    }
}
