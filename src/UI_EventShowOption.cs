/*
 * Fills one row of an event list: name and story from an EventData, a manager message with a
 * placeholder when empty, and a review status chosen from a code string.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_EventShowOption : MonoBehaviour
{
    // Use this for initialization
    public Text uiName;
    public Text uiDesc;
    public Text uiManagerDesc;
    public Text uiAudit;
    public Button uiEdit;
    public Button uiDelete;
    public void SetContent(EventData Ed)
    {
        uiName.text = Ed.name;
        uiDesc.text = Ed.story;

    }
    public void SetManagerContent(string s)
    {
        if (s == string.Empty)
            s = "无留言";
        uiManagerDesc.text = s;

    }
    public void SetAuditState(string type)
    {
        // Codes 0 to 3 map to unreviewed, rejected, approved and not uploaded; any other code
        // shows as unreviewed.
        switch (type)
        {
            case "0":
                uiAudit.text = "未审核";
                break;
            case "1":
                uiAudit.text = "审核\n驳回";
                break;
            case "2":
                uiAudit.text = "审核\n通过";
                break;
            case "3":
                uiAudit.text = "未上传";
                break;
            default:
                uiAudit.text = "未审核";
                break;
        }
    }
}
