using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using GameLogic;

/// <summary>
/// 条件集输入器。
/// </summary>
public class UI_ConditionSetManager : MonoBehaviour {
    /// <summary>
    /// 清除输入控件。
    /// </summary>
    public virtual void clear() {
    }
    /// <summary>
    /// 获得输入条件。
    /// </summary>
    /// <param name="result">条件集的列表。</param>
    public virtual void getValue(ref List<ConditionSet> result) {
    }
    /// <summary>
    /// 显示条件。
    /// </summary>
    /// <param name="list">条件集列表。</param>
    public virtual void setValue(List<ConditionSet> list) {
    }
}
/// <summary>
/// 主条件附加条件输入器。
/// </summary>
public class UI_ConditionSetManager_MainSub : UI_ConditionSetManager {
    /// <summary>
    /// 主条件输入控件。
    /// </summary>
    public UI_ConditionGroup uiMain;
    /// <summary>
    /// 附加条件输入控件。
    /// </summary>
    public UI_ConditionGroup uiSub;
    // Use this for initialization
    void Start() {
    
    }
    
    // Update is called once per frame
    void Update() {
    
    }
    /// <summary>
    /// 清除输入控件。
    /// </summary>
    public override void clear() {
        uiMain.clear();
        uiSub.clear();
    }
    /// <summary>
    /// 获得输入条件。
    /// </summary>
    /// <param name="result">条件集的列表。</param>
    public override void getValue(ref List<ConditionSet> result) {
        // Always yields exactly two sets, the main set with tag 0 and then the sub set with tag 1,
        // even when they are empty.
        result = new List<ConditionSet>();

        List<ConditionEntry> condList = null;

        uiMain.getValue(ref condList);
        result.Add(new ConditionSet(condList, 0));

        condList = null;

        uiSub.getValue(ref condList);
        result.Add(new ConditionSet(condList, 1));
    }
    /// <summary>
    /// 显示条件。
    /// </summary>
    /// <param name="list">条件集列表。</param>
    public override void setValue(List<ConditionSet> list) {
        clear();
        // Expects the list in the same order getValue writes: main first, then sub, with at least
        // two entries.
        uiMain.setValue(list[0].condList);
        uiSub.setValue(list[1].condList);
    }
}
/// <summary>
/// 正常条件输入器。
/// </summary>
public class UI_ConditionSetManager_Normal : UI_ConditionSetManager {
    /// <summary>
    /// 条件集显示容器。
    /// </summary>
    public GridLayoutGroup uiGroup;
    /// <summary>
    /// 创建条件组的按钮。
    /// </summary>
    public UI_CreateButton uiCreateBtn;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
    /// <summary>
    /// 清除输入控件。
    /// </summary>
    public override void clear() {
        // Destroy takes effect at the end of the frame, so the groups are still found by
        // GetComponentsInChildren in this same frame.
        UI_ConditionGroup[] groups = uiGroup.GetComponentsInChildren<UI_ConditionGroup>(true);
        foreach (UI_ConditionGroup group in groups) {
            Destroy(group.gameObject);
        }
    }
    /// <summary>
    /// 获得输入条件。
    /// </summary>
    /// <param name="result">条件集的列表。</param>
    public override void getValue(ref List<ConditionSet> result) {
        result = new List<ConditionSet>();
        UI_ConditionGroup[] groups = uiGroup.GetComponentsInChildren<UI_ConditionGroup>(true);
        foreach (UI_ConditionGroup group in groups) {
            List<ConditionEntry> condList = new List<ConditionEntry>();
            group.getValue(ref condList);
            // Empty groups are dropped, so the saved list can be shorter than the number of groups
            // shown.
            if (condList.Count > 0) {
                result.Add(new ConditionSet(condList, 0));
            }
        }
    }
    /// <summary>
    /// 显示条件。
    /// </summary>
    /// <param name="list">条件集列表。</param>
    public override void setValue(List<ConditionSet> list) {
        clear();
        foreach(ConditionSet cond in list) {
            // Groups are made through the create button so its create event fires and the new
            // group gets its button hooks.
            UI_ConditionGroup newCond = uiCreateBtn.create().GetComponent<UI_ConditionGroup>();
            newCond.setValue(cond.condList);
        }
    }
}
