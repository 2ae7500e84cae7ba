/*
 * Selects an item and one of its states. The item dropdown is filled with item ids from
 * LogicNodeManager, and each item change refills the state dropdown with the keys of that item's
 * stateDict. value joins the item id and the state text with a comma, and restore lets uiItem take
 * the first token before it reads the state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLogic;
using System.Collections.Generic;

public class UI_Args_ItemState : MonoBehaviour, IArgsInputter {
    public UI_Args_Dict uiItem;
    public Dropdown uiState;
    private Dictionary<string, ItemData> m_itemDataDict;      //物品数据

    void Awake() {
        var logicManager = LogicNodeManager.instance;
        this.m_itemDataDict = logicManager.itemDataDict;
        this.uiItem.setDictDatas(logicManager.itemQueryDict.Values, UI_Args_Dict.DataType.ID);
        // Builds the state list for the item that is selected after setDictDatas, so the two
        // dropdowns start in step.
        this.onItemChanged();
    }

    public void onItemChanged() {
        this.uiState.ClearOptions();
        // Every id shown in uiItem must also be a key of itemDataDict, or this lookup throws
        // KeyNotFoundException.
        var stateDict = this.m_itemDataDict[this.uiItem.value].stateDict;
        var stateList = new List<string>();
        foreach(var kv in stateDict) {
            stateList.Add(kv.Key);
        }
        this.uiState.AddOptions(stateList);
    }

    public virtual bool check() {
        if(!this.uiItem.check()) {
            return false;
        }

        if(this.uiState.options.Count == 0 || this.uiState.value >= this.uiState.options.Count) {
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
            return this.m_itemDataDict[this.uiItem.value].name + "(" + this.uiState.options[this.uiState.value].text + ")";
        }
    }

    public virtual string value {
        get {
            return this.uiItem.value + "," + this.uiState.options[this.uiState.value].text;
        }
    }

    public void restore(Queue<string> argsQueue) {
        this.uiItem.restore(argsQueue);
        if(argsQueue.Count == 0) {
            return;
        }
        string state = argsQueue.Dequeue();
        int idx = -1;
        this.uiState.options.Find(opt => {
            bool isSame = opt.text == state;
            ++idx;
            return isSame;
        });
        this.uiState.value = idx;
    }
}
