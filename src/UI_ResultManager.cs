/*
 * Manages the default result and any sub results under uiGroupSubRes, all of them UI_ResultOption
 * inputs. check validates only the sub results; getValue returns null when the default result is
 * invalid and otherwise lists the default first, followed by each valid sub result; setValue
 * rebuilds the sub results through the create button.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 结局管理器
/// </summary>
public class UI_ResultManager : MonoBehaviour {
    /// <summary>
    /// 默认结局输入。
    /// </summary>
    public UI_ResultOption uiDefaultRes;
    /// <summary>
    /// 附加结局组。
    /// </summary>
    public Transform uiGroupSubRes;
    /// <summary>
    /// 创建按钮。
    /// </summary>
    public UI_CreateEventResultButton uiCreateBtn;
    /// <summary>
    /// 创建组。
    /// </summary>
    public GridLayoutGroup uiCreateBtnArea;
    /// <summary>
    /// 清除输入。
    /// </summary>
    public virtual void clear() {
        uiDefaultRes.clear();

        // Only active sub results are found here and in check and getValue, because
        // GetComponentsInChildren is called without including inactive objects.
        UI_ResultOption[] groups = uiGroupSubRes.GetComponentsInChildren<UI_ResultOption>();
        foreach (UI_ResultOption group in groups) {
            Destroy(group.gameObject);
        }
    }
    /// <summary>
    /// 验证输入。
    /// </summary>
    /// <returns></returns>
    public virtual bool check() {
        UI_ResultOption[] groups = uiGroupSubRes.GetComponentsInChildren<UI_ResultOption>();
        foreach (UI_ResultOption group in groups) {
            if (!group.check()) {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// 获取输入信息。
    /// </summary>
    /// <param name="result">结局。</param>
    public virtual void getValue(ref List<EventResult> result) {
        if (!uiDefaultRes.check()) {
            result = null;
            return;
        }
        result = new List<EventResult>();

        EventResult defResult = null;
        uiDefaultRes.getValue(ref defResult);
        result.Add(defResult);

        UI_ResultOption[] groups = uiGroupSubRes.GetComponentsInChildren<UI_ResultOption>();
        foreach (UI_ResultOption group in groups) {
            // Invalid sub results are left out of the list rather than failing the whole call.
            if (group.check()) {
                EventResult subResult = null;
                group.getValue(ref subResult);
                result.Add(subResult);
            }
        }
    }
    /// <summary>
    /// 显示输入信息。
    /// </summary>
    /// <param name="list">结局列表。</param>
    public virtual void setValue(List<EventResult> list) {
        clear();
        // The list must hold at least one entry: index 0 is the default result, and each entry
        // from index 1 on becomes a newly created sub result.
        uiDefaultRes.setValue(list[0]);

        for (int index = 1; index < list.Count; ++index) {
            UI_ResultOption newOption = uiCreateBtn.create().GetComponent<UI_ResultOption>();
            newOption.setValue(list[index]);
        }
    }
}
