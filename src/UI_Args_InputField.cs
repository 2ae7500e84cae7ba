/*
 * Base text-field inputter. value and desc return the typed text, and check requires that text to
 * be non-empty. config puts its hint into the field's Placeholder child and into the optional
 * uiConfigDesc label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLogic;
using System.Collections.Generic;

public class UI_Args_InputField : MonoBehaviour, IArgsInputter {
    public InputField uiInput;
    public Text uiConfigDesc;    //没有的时候，会显示uiPlacehold的内容

    public virtual bool check() {
        if(uiInput.text == string.Empty) {
            return false;
        }
        return true;
    }

    public virtual string config {
        set {
            // Requires the InputField to have a child named "Placeholder" with a Text component.
            uiInput.transform.Find("Placeholder").GetComponent<Text>().text = value;
            if(this.uiConfigDesc != null) {
                this.uiConfigDesc.text = value;
            }
        }
    }

    public virtual string desc {
        get {
            return uiInput.text;
        }
    }

    public virtual string value {
        get {
            return uiInput.text;
        }
    }

    public virtual void restore(Queue<string> argsQueue) {
        if(argsQueue.Count == 0) {
            return;
        }
        uiInput.text = argsQueue.Dequeue();
    }
}
