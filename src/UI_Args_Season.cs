/*
 * Four toggles form a season set stored as a bit mask: 1 for spring, 2 for summer, 4 for fall and
 * 8 for winter. desc joins the season characters of the checked toggles, and check always passes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLogic;
using System.Collections.Generic;

public class UI_Args_Season : MonoBehaviour, IArgsInputter {
    public Toggle uiToggleSpri;             //春
    public Toggle uiToggleSum;             //夏
    public Toggle uiToggleFall;            //秋
    public Toggle uiToggleWin;             //冬

    public virtual bool check() {
        return true;
    }

    public virtual string config {
        set {

        }
    }

    public virtual string desc {
        get {
            return (this.uiToggleSpri.isOn ? "春" : string.Empty) + (this.uiToggleSum.isOn ? "夏" : string.Empty) + (this.uiToggleFall.isOn ? "秋" : string.Empty) + (this.uiToggleWin.isOn ? "冬" : string.Empty);
        }
    }

    public virtual string value {
        get {
            // Example: spring and fall checked give 1 + 4 = 5, and winter alone gives 8.
            int result = (this.uiToggleSpri.isOn ? 1 : 0) + (this.uiToggleSum.isOn ? 2 : 0) + (this.uiToggleFall.isOn ? 4 : 0) + (this.uiToggleWin.isOn ? 8 : 0);
            return result.ToString();
        }
    }

    public void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }

        // int.Parse throws on a non-numeric token. Each toggle then reads its own bit, so 5 turns
        // on only spring and fall.
        int season = int.Parse(argsQueue.Dequeue());

        this.uiToggleSpri.isOn = (season & 1) == 1 ? true : false;
        this.uiToggleSum.isOn = (season & 2) == 2 ? true : false;
        this.uiToggleFall.isOn = (season & 4) == 4 ? true : false;
        this.uiToggleWin.isOn = (season & 8) == 8 ? true : false;
    }
}
