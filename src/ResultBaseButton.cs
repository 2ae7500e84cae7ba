/*
 * A list button standing for one result editor: it shows the result's name and condition summary,
 * opens that editor on click after notifying the result manager, and destroys both itself and the
 * editor in Destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultBaseButton : MonoBehaviour
{
    //Description
    public Text uiName;
    public Text uiDesc;
    public UI_ResultEditor Go;
    public void clear()
    {
        uiName.text = "默认结局";
        uiDesc.text = "默认结局没有条件";

    }
    public void SetResultInputter(UI_ResultEditor G)
    {
        Go = G;
    }
    public void Destroy()
    {
        Destroy(Go.gameObject);
        Destroy(gameObject);
    }

    public void Onclick()
    {
        UI_ResultManagerEx.instance.OnResultBtnClick();
        Go.gameObject.SetActive(true);
    }

    public void SetName(string Name)
    {
        uiName.text = Name;
    }
    public void SetDesc(string Desc)
    {
        uiDesc.text = Desc;
    }
}
