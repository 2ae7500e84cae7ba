/*
 * Creates one result entry as a linked pair: a list button under ResultBaseBtnStore and a result
 * editor body under ResultBodyStore, each given a reference to the other. The creating button
 * moves itself to the last place among its siblings, and subscribers receive the body object
 * rather than the list button.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_CreateEventResultButton : MonoBehaviour
{
    public GridLayoutGroup ResultBaseBtnStore;
    public Transform ResultBodyStore;
    public GameObject BaseBtnObj;
    public GameObject ResultBodyObj;
    public delegate void onCreate(GameObject go);
    /// <summary>
    /// 按键创建后的事件。
    /// </summary>
    public event onCreate onCreateEvent;
    /// <summary>
    /// 按钮按下事件。
    /// </summary>
    public void OnClicked() {
        create();
    }
    /// <summary>
    /// 创建节点。
    /// </summary>
    /// <returns>创建的节点。</returns>
    public GameObject create()
    {
        GameObject NewBtn = (GameObject)Instantiate(BaseBtnObj);
        NewBtn.transform.SetParent(ResultBaseBtnStore.transform, false);

        transform.SetAsLastSibling();

        GameObject newCond = (GameObject)Instantiate(ResultBodyObj);
        newCond.transform.SetParent(ResultBodyStore, false);
        newCond.SetActive(false);

        UI_ResultEditor D = newCond.GetComponent<UI_ResultEditor>();

        D.SetResBtn(NewBtn.GetComponent<ResultBaseButton>());

        ResultBaseButton BaseBtn = NewBtn.GetComponent<ResultBaseButton>();

        BaseBtn.SetResultInputter(D);

        // Clicking the new button at once notifies the result manager and reactivates the body
        // hidden just above, so the new result opens for editing.
        BaseBtn.Onclick();
        if (onCreateEvent != null) {
            onCreateEvent(newCond);
        }
        
        return newCond;
    }
}
