/*
 * Edits a list of FunctionEntry values shown as FunctionEntryButton children under a grid, created
 * through uiCreateBtn. setValue clears the grid and creates one button per entry, writing the
 * entry into it. getValue reads back the entries of the buttons that hold one, either as a list or
 * wrapped in a FunctionSet. New buttons receive this group's singleArgsMode through the create
 * event subscribed in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameLogic;

public class UI_FunctionGroup : MonoBehaviour {
    public bool singleArgsMode;
    public GridLayoutGroup uiGroup;
    public UI_CreateButton uiCreateBtn;

    // Use this for initialization
    void Awake () {
        uiCreateBtn.onCreateEvent += _onCreate;
	}
	
	// Update is called once per frame
	void Update () {
	    
	}
    
public bool empty { get {
    // Inactive buttons are included, and buttons with no entry are ignored, so a group holding
    // only blank buttons counts as empty.
    FunctionEntryButton[] objArr = uiGroup.GetComponentsInChildren<FunctionEntryButton>(true);
    foreach (FunctionEntryButton bt in objArr) {
        if (bt.funcEntry != null) {
            return false;
        }
    }
    return true;
} }

    public void clear() {
        FunctionEntryButton[] objArr = uiGroup.GetComponentsInChildren<FunctionEntryButton>(true);
        foreach (FunctionEntryButton bt in objArr) {
            // Destroy takes effect at the end of the frame, so buttons removed here are still
            // found by GetComponentsInChildren later in the same frame.
            Destroy(bt.gameObject);
        }
    }
    public void getValue(ref List<FunctionEntry> result) {
        // The caller's variable is replaced with a new list; any list it held before is left
        // untouched.
        result = new List<FunctionEntry>();
        FunctionEntryButton[] objArr = uiGroup.GetComponentsInChildren<FunctionEntryButton>(true);
            foreach (FunctionEntryButton bt in objArr) {
                FunctionEntry fe = bt.funcEntry;
                if (fe != null) {
                    result.Add(fe);
                }
            }
    }
    public void getValue(ref FunctionSet result) {
        List<FunctionEntry> fl = new List<FunctionEntry>();
        // Unlike the list overload, this one omits inactive buttons, so their entries are left out
        // of the set.
        FunctionEntryButton[] objArr = uiGroup.GetComponentsInChildren<FunctionEntryButton>();
            foreach (FunctionEntryButton bt in objArr) {
                FunctionEntry fe = bt.funcEntry;
                if (fe != null) {
                    fl.Add(fe);
                }
            }
        result = new FunctionSet(fl);
    }

    public void setValue(List<FunctionEntry> list) {
        clear();
        foreach (FunctionEntry f in list) {
            FunctionEntryButton fb = uiCreateBtn.create().GetComponent<FunctionEntryButton>();
            fb.autoOpen = false;
            fb.writeData(f);
        }
    }
    public void setValue(FunctionSet cs) {
        clear();
        foreach (FunctionEntry f in cs.funcList) {
            FunctionEntryButton fb = uiCreateBtn.create().GetComponent<FunctionEntryButton>();
            fb.autoOpen = false;
            fb.writeData(f);
        }
    }
    void _onCreate(GameObject go) {
        go.GetComponent<FunctionEntryButton>().singleArgsMode = singleArgsMode;
    }
}
