/*
 * Shows a list of dictionary items in a dropdown and reports either the selected item's id or its
 * name, depending on the data type passed to setDictDatas. setDictDatas rebuilds the option
 * labels, m_dataList and the key-to-index map together, so dropdown index i always refers to the
 * same item in all three. restore uses that map to turn a stored key back into a selection.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameLogic;
using System;
using System.Collections.Generic;

/// <summary>
/// 使用时必须把当前的Dropdown.value重置下,以便刷新当前数据
/// </summary>
public class UI_Args_Dict : UI_Args_Dropdown {
    public DataType m_dataType = DataType.ID;
    /// <summary>
    /// Maps an id or a name, depending on m_dataType, to a dropdown index. Dictionary.Add throws on
    /// a repeated key, so the keys must be unique.
    /// </summary>
    private Dictionary<string, int> m_indexDict = new Dictionary<string, int>();
    private List<EditableDataDictItem> m_dataList = new List<EditableDataDictItem>();

    /// <summary>
    /// Fails when the dropdown index has no matching item, for example with an empty data list and
    /// value 0.
    /// </summary>
    public override bool check() {
        if(this.uiDropdown.value >= this.m_dataList.Count) {
            return false;
        }
        return true;
    }

    public void setDictDatas(IEnumerable<EditableDataDictItem> datas, DataType dataType = DataType.ID) {
        this.m_dataType = dataType;
        this.m_indexDict.Clear();
        this.m_dataList.Clear();

        this.m_dataList.AddRange(datas);
        this.uiDropdown.ClearOptions();
        List<string> nameList = new List<string>();
        switch(this.m_dataType) {
            case DataType.ID:
                for(int i = 0; i < this.m_dataList.Count; ++i) {
                    EditableDataDictItem itemData = this.m_dataList[i];
                    this.m_indexDict.Add(itemData.id, i);
                    // Label example: id "7" with name "Sword" is shown as "[7]Sword".
                    nameList.Add("[" + itemData.id + "]" + itemData.name);      //ui使用名称
                }
                break;
            case DataType.Name:
                for(int i = 0; i < this.m_dataList.Count; ++i) {
                    EditableDataDictItem itemData = this.m_dataList[i];
                    this.m_indexDict.Add(itemData.name, i);
                    nameList.Add(itemData.name);           //ui使用名称
                }
                break;
        }
        this.uiDropdown.AddOptions(nameList);
    }

    public override string config {
        set {
        }
    }

    public override string desc {
        get {
            return this.m_dataList[this.uiDropdown.value].name;
        }
    }

    public override string value {
        get {
            return this.m_dataType == DataType.ID ? this.m_dataList[this.uiDropdown.value].id : this.m_dataList[this.uiDropdown.value].name;
        }
    }

    /// <summary>
    /// A key that is not in the map leaves the current selection unchanged.
    /// </summary>
    public override void restore(Queue<string> argsQueue) {
        string valueStr = argsQueue.Dequeue();
        if(this.m_indexDict.ContainsKey(valueStr)) {
            this.uiDropdown.value = this.m_indexDict[valueStr];
        }
    }

    public enum DataType {
        ID = 0,
        Name,
    }
}
