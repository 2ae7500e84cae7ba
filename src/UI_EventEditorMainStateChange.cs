/*
 * Switches the event editor between its base-info page and its condition page: each state shows
 * one page with its tab marker and offers the button leading to the other page. clear returns to
 * the base-info state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_EventEditorMainStateChange : MonoBehaviour
{
    //切换按钮
    public Button uiSetBaseInfoBtn;
    public Button uiSetCondInfoBtn;

    //主状态
    public GameObject uiBaseInfo;
    public GameObject uiCondInfo;

    //t他状态
    public GameObject uiUsingEventNameTap;
    public GameObject uiUsingEventConditonTap;

    public void clear() {
        SetDefaultState();
    }
    public void SetDefaultState()
    {
        // Both states set all six objects, so no mix of the two states is left visible.
        uiUsingEventNameTap.SetActive(true);
        uiSetBaseInfoBtn.gameObject.SetActive(false);

        uiSetCondInfoBtn.gameObject.SetActive(true);
        uiUsingEventConditonTap.SetActive(false);

        uiBaseInfo.SetActive(true);
        uiCondInfo.SetActive(false);
    }
    public void SetCondState()
    {
        uiSetBaseInfoBtn.gameObject.SetActive(true);
        uiUsingEventNameTap.SetActive(false);

        uiSetCondInfoBtn.gameObject.SetActive(false);
        uiUsingEventConditonTap.SetActive(true);

        uiBaseInfo.SetActive(false);
        uiCondInfo.SetActive(true);
    }
}
/*
 * 管理大状态的切换
 * 主要是切换   基本设置，和条件设置
 * 
 */
