/*
 * Edits a list of EventResult where index 0 is the default result held by uiDefaultEditor. Every
 * later entry lives in its own UI_ResultEditor under uiGroupSubRes. setValue rebuilds the sub
 * editors through uiCreateBtn. The two click handlers hide or show the create area and default
 * button around the creation popup. A static instance is set in Awake, so the last one awakened is
 * returned.
 */
using UnityEngine;

public class UI_ResultManagerEx : UI_ResultManager
{
    public UI_ResultEditor uiDefaultEditor;
    public ResultBaseButton uiDefaultBaseBtn;

    static UI_ResultManagerEx m_instance;
    public static UI_ResultManagerEx instance { get { return m_instance; } }

    void Awake()
    {
        m_instance = this;
    }

    public override void clear()
    {
        uiDefaultEditor.clear();
        uiDefaultBaseBtn.clear();
        uiDefaultBaseBtn.gameObject.SetActive(true);
        uiDefaultEditor.gameObject.SetActive(false);

        //结果按钮组织
        uiCreateBtnArea.gameObject.SetActive(true);

        //清空子结果编辑器
        foreach (UI_ResultEditor res in uiGroupSubRes.GetComponentsInChildren<UI_ResultEditor>(true))
        {
            Destroy(res.gameObject);
        }

        //销毁子结果按钮
        foreach (ResultBaseButton resBtn in uiCreateBtnArea.GetComponentsInChildren<ResultBaseButton>(true))
        {
            Destroy(resBtn.gameObject);
        }
    }

    public override bool check()
    {
        foreach (UI_ResultEditor result in uiGroupSubRes.GetComponentsInChildren<UI_ResultEditor>(true))
        {
            if (!result.check())
            {
                return false;
            }
        }
        return true;
    }

    public override void getValue(ref System.Collections.Generic.List<EventResult> result)
    {
        // An invalid default result makes the whole output null.
        if (!uiDefaultEditor.check())
        {
            result = null;
            return;
        }

        result = new System.Collections.Generic.List<EventResult>();

        EventResult defaultResult = null;
        uiDefaultEditor.getValue(ref defaultResult);
        result.Add(defaultResult);

        // Sub editors that fail check are left out, so the list can be shorter than the number of
        // editors.
        foreach (UI_ResultEditor res in uiGroupSubRes.GetComponentsInChildren<UI_ResultEditor>(true))
        {
            if (res.check())
            {
                EventResult subResult = null;
                res.getValue(ref subResult);
                result.Add(subResult);
            }
        }
    }

    public override void setValue(System.Collections.Generic.List<EventResult> list)
    {
        clear();

        // list[0] is always read as the default result.
        uiDefaultEditor.setValue(list[0]);
        uiDefaultBaseBtn.SetName(list[0].name);

        for (int i = 1; i < list.Count; ++i)
        {
            UI_ResultEditor createResult = uiCreateBtn.create().GetComponent<UI_ResultEditor>();
            createResult.setValue(list[i]);
            // Each created editor is finished at once, as if its Done button had been pressed.
            createResult.OnDoneBtnClick();
        }
    }

    //对创建结果弹出窗体Done按钮点击事件
    public void OnDoneBtnClick()
    {
        uiCreateBtnArea.gameObject.SetActive(true);
        uiDefaultBaseBtn.gameObject.SetActive(true);
    }

    //对创建结果按钮点击事件响应
    public void OnResultBtnClick()
    {
        uiCreateBtnArea.gameObject.SetActive(false);
        uiDefaultBaseBtn.gameObject.SetActive(false);
    }
}
