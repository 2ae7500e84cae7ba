/*
 * Edits at most one age range through two text boxes: both empty means no range; otherwise both
 * must parse as integers, with from at least 1 and to not below from. setValue shows only the
 * first range of a list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using GameLogic;

/// <summary>
/// 年龄段输入器
/// </summary>
public class UI_AgeRangeManager : MonoBehaviour {
    /// <summary>
    /// 输入开始年龄的框。
    /// </summary>
    public InputField uiTextFrom;
    /// <summary>
    /// 输入结束年龄的框。
    /// </summary>
    public InputField uiTextTo;
    // Use this for initialization
    void Start() {

    }

    // Update is called once per frame
    void Update() {

    }
    /// <summary>
    /// 清除输入。
    /// </summary>
    public void clear() {
        uiTextFrom.text = string.Empty;
        uiTextTo.text = string.Empty;
    }
    /// <summary>
    /// 只支持最多一条的年龄段输入。
    /// </summary>
    /// <returns>输入是否合法。</returns>
    public bool check() {
        if (uiTextFrom.text == string.Empty && uiTextTo.text == string.Empty) {
            return true;
        }
        if (uiTextFrom.text == string.Empty && uiTextTo.text != string.Empty ||
            uiTextFrom.text != string.Empty && uiTextTo.text == string.Empty) {
            return false;
        }
        int from;
        int to;
        if (!int.TryParse(uiTextFrom.text, out from) || !int.TryParse(uiTextTo.text, out to)) {
            return false;
        }
        // From 3 to 10 passes; 0 to 5 fails the lower bound, 8 to 2 fails the order, and equal
        // bounds such as 5 to 5 pass.
        if (from <= 0 || to < from) {
            return false;
        }

        return true;
    }
    public void getValue(ref List<AgeRange> resultAgeRange) {
        // A new list is made on every call, so a blank or invalid input yields an empty list
        // rather than the caller's old one.
        resultAgeRange = new List<AgeRange>();

        if (uiTextFrom.text == string.Empty && uiTextTo.text == string.Empty) {
            return;
        }

        if (check()) {
            resultAgeRange.Add(new AgeRange(int.Parse(uiTextFrom.text), int.Parse(uiTextTo.text)));
        }
    }
    /// <summary>
    /// 设置值。
    /// </summary>
    /// <param name="list">年龄条件。</param>
    public void setValue(List<AgeRange> list) {
        clear();

        if (list.Count == 0) {
            return;
        }
        uiTextFrom.text = list[0].from.ToString();
        uiTextTo.text = list[0].to.ToString();
    }
}
