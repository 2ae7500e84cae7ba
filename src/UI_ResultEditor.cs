/*
 * Edits one event result (name, story, author, index and optional condition and function groups),
 * converting to and from EventResult. Its list button is supplied through SetResBtn;
 * OnDoneBtnClick hides the editor, writes the name and a summary of the condition descriptions
 * onto that button and notifies the result manager singleton. copy duplicates the result by
 * finding a sibling named CreateButton, creating a new editor through it and loading this editor's
 * values into it.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * 输入面板
 * 用户输入描述
 * +  可以创建条件以及函数
 */
/// <summary> 
///  输入面板
/// 用户输入描述
/// 可以创建条件以及函数
/// </summary> 
public class UI_ResultEditor : MonoBehaviour
{
    /// <summary>
    /// 结局条件输入。
    /// </summary>
    public UI_ConditionGroup uiCond;
    /// <summary>
    /// 结局操作输入。
    /// </summary>
    public UI_FunctionGroup uiFunc;
    /// <summary>
    /// 故事本体。
    /// </summary>
    public InputField uiStory;
    /// <summary>
    /// 故事的标题。
    /// </summary>
    public InputField uiName;
    /// <summary>
    /// 作者名。
    /// </summary>
    public Text uiAuthor;
    /// <summary>
    /// 次数。
    /// </summary>
    public Text uiNum;
    /// <summary>
    /// 完成输入。
    /// </summary>
    public Button uiOkBtn;
    /// <summary>
    /// 是否是附加结局的标记。
    /// </summary>
    public bool isSubResult = false;
    /// <summary>
    /// 结局按钮。
    /// </summary>
    public ResultBaseButton ResBtn;
    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
        // Sub results number themselves from their place among siblings, starting at 2 because the
        // default result is 1: the first sibling shows 2, the third shows 4.
        if (isSubResult) {
            uiNum.text = (transform.GetSiblingIndex() + 2).ToString();
        }
    }
    /// <summary>
    /// 检查输入。
    /// </summary>
    /// <returns>输入是否合法。</returns>
    public bool check() {
        if (uiName.text == string.Empty) {
            return false;
        }
        return true;
    }
    /// <summary>
    /// 清除输入。
    /// </summary>
    public void clear()
    {
        //清空代码输入
        if (uiCond != null){
            // Condition and function groups are optional; each use of them checks for null.
            uiCond.clear();
        }
        if (uiFunc != null) {
            uiFunc.clear();
        }

        uiStory.text = string.Empty;
        uiName.text = string.Empty;
        uiAuthor.text = string.Empty;
        uiNum.text = "1";
    }
    /// <summary>
    /// 获得当前输入值。
    /// </summary>
    /// <param name="result">输入结果结局。</param>
    public void getValue(ref EventResult result)
    {
        result = new EventResult();
        // The index is parsed from the number text, which clear sets to 1 and Update rewrites for
        // sub results.
        result.idx = int.Parse(uiNum.text);

        result.name = uiName.text;
        result.text = uiStory.text;
        result.author = uiAuthor.text;

        //种类
        if (uiCond != null)
            uiCond.getValue(ref result.condList);
        if (uiFunc != null)
            uiFunc.getValue(ref result.funcList);
    }
    /// <summary>
    /// 设置输入值。
    /// </summary>
    /// <param name="result">结局。</param>
    public void setValue(EventResult result)
    {
        //清除内容。
        clear();
        //设置值
        uiNum.text = result.idx.ToString();

        uiName.text = result.name;
        uiStory.text = result.text;
        uiAuthor.text = result.author;

        if (uiCond != null)
            uiCond.setValue(result.condList);
        if (uiFunc != null)
            uiFunc.setValue(result.funcList);
    }
    /// <summary>
    /// 拷贝结局
    /// </summary>
    public void copy()
    {
        if (transform.parent == null) { return; }
        Transform btnTransform = transform.parent.FindChild("CreateButton");
        if (btnTransform == null) { return; }
        UI_CreateButton B = btnTransform.GetComponent<UI_CreateButton>();
        if (B == null) { return; }

        // The new editor is created first, then filled from an EventResult read from this one, so
        // it gets the same name, story, author, index and groups.
        UI_ResultEditor R = B.create().GetComponent<UI_ResultEditor>();
        EventResult D = new EventResult();
        getValue(ref D);
        R.setValue(D);
    }
    public void OnDoneBtnClick()
    {
        gameObject.SetActive(false);
        ResBtn.SetName(uiName.text);
        //更新条件描述
        string s = string.Empty;
        if (uiCond != null)
        {
            // Inactive condition buttons are included; descriptions are joined with two spaces,
            // and an empty result becomes a note that there are no conditions.
            ConditionEntryButton[] btns = uiCond.uiGroup.GetComponentsInChildren<ConditionEntryButton>(true);

            foreach (ConditionEntryButton i in btns)
            {
                s += i.uiTextDesc.text;
                s += "  ";
            }
        }
        else
        {
            s = "默认结局没有条件";
        }
        if (s == string.Empty) {
            s = "无任何条件";
        }
        ResBtn.SetDesc(s);

        UI_ResultManagerEx.instance.OnDoneBtnClick();
    }
    public void SetResBtn(ResultBaseButton B)
    {
        ResBtn = B;
    }
}
