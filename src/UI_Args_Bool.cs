/*
 * Wraps a Toggle as an argument inputter: value stores it as "1" or "0", desc shows "true" or
 * "false", and check always passes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLogic;
using System.Collections.Generic;

public class UI_Args_Bool : MonoBehaviour, IArgsInputter {
    public Toggle uiToggle;

    public virtual bool check() {
        return true;
    }

    public virtual string config {
        set {
        }
    }

    public virtual string desc {
        get {
            return this.uiToggle.isOn ? "true" : "false";
        }
    }

    public virtual string value {
        get {
            return this.uiToggle.isOn ? "1" : "0";
        }
    }

    public void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        // Any token other than "0" turns the toggle on, so a saved "1" restores correctly.
        this.uiToggle.isOn = argsQueue.Dequeue() == "0" ? false : true;
    }
}
