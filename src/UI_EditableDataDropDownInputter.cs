/*
 * Wraps a Dropdown whose options come from EditableDataDictItem entries, and maps the selected
 * index back to an id or a name. m_valueList runs parallel to the dropdown options, with index 0
 * as an empty choice. OnGUI moves the dropdown under the top canvas while its list is open and
 * back under its own parent when it closes. setValue selects a stored value or shows uiErrorBox
 * when the value is unknown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLogic;

public class UI_EditableDataDropDownInputter : MonoBehaviour
{
    public Dropdown uiDropDown;
    public Image uiErrorBox;

    public bool showId = true;

    private List<string> m_valueList = new List<string>();
    private Dictionary<string, int> m_valueDict = new Dictionary<string, int>();

    private Transform m_dropDownParentTf;
    private Transform m_topCanvasTf;
    private Transform m_dropDownTf;

    public string currentOptName
    {
        get
        {
            // Returns "" when the selected index has no option.
            if (uiDropDown.options.Count <= uiDropDown.value)
                return string.Empty;
            return uiDropDown.options[uiDropDown.value].text;
        }
    }

    public enum ValueType
    {
        ID,
        Name,
    }

    public ValueType valueType;

    void Awake()
    {
        m_dropDownTf = uiDropDown.transform;
        m_dropDownParentTf = m_dropDownTf.parent;
        m_topCanvasTf = TopCanvas.canvas.transform;
    }

    void OnGUI()
    {
        // The "Dropdown List" child exists only while the dropdown is open; moving the dropdown to
        // the top canvas during that time lets the open list draw above the other UI.
        if (m_dropDownTf.Find("Dropdown List") == null)
        {
            if (m_dropDownTf.parent != m_dropDownParentTf)
            {
                m_dropDownTf.SetParent(m_dropDownParentTf);
            }
        }
        else
        {
            if (m_dropDownTf.parent != m_topCanvasTf)
            {
                m_dropDownTf.SetParent(m_topCanvasTf);
            }
        }
    }

    public void setItemOptions(IEnumerable<EditableDataDictItem> datas)
    {
        uiDropDown.ClearOptions();

        List<string> optList = new List<string>();

        m_valueDict.Clear();
        m_valueList.Clear();

        // Slot 0 is an empty option, so an unset value maps to index 0. For example, an item with
        // id 5 and name Sword gives m_valueList ["", "5"] and the options "" and "[5]Sword".
        optList.Add(string.Empty);
        m_valueList.Add(string.Empty);
        switch (valueType)
        {
            case ValueType.ID:
                foreach (var item in datas)
                {
                    // Items that can't be queried are left out of the options and of m_valueList
                    // alike, so the indexes stay aligned.
                    if (!item.canQuery)
                    {
                        continue;
                    }
                    m_valueList.Add(item.id);
                    m_valueDict[item.id + ":" + item.name] = m_valueList.Count - 1;
                    optList.Add(showId ? "["+item.id+"]" + item.name : item.name);
                }
                break;
            case ValueType.Name:
                foreach (var item in datas)
                {
                    if (!item.canQuery)
                    {
                        continue;
                    }
                    m_valueList.Add(item.name);
                    m_valueDict[item.name] = m_valueList.Count - 1;
                    optList.Add(item.name);
                }
                break;
        }

        uiDropDown.AddOptions(optList);
    }

    public void onUIValueChanged()
    {
        this.uiErrorBox.enabled = false;
    }

    public virtual void clear()
    {
        uiDropDown.value = 0;
    }

    public virtual bool check()
    {
        return true;
    }

    public virtual void getValue(ref string result)
    {
        if (uiDropDown.value >= m_valueList.Count)
        {
            result = string.Empty;
            return;
        }
        result = m_valueList[uiDropDown.value];
    }

    public virtual void setValue(string data)
    {
        // An empty string selects slot 0. Any other value that isn't in the list turns on the
        // error box and leaves the current selection as it is.
        if (data != string.Empty && !m_valueList.Contains(data))
        {
            this.uiErrorBox.enabled = true;
            return;
        }
        uiDropDown.value = m_valueList.IndexOf(data);

    }
}
