/*
 * Lets the user edit a ConditionMixSet in either main-sub mode or normal mode. uiMainSubMode
 * decides which manager is shown and which one getValue reads, and setValue fills only the manager
 * that matches the data's mode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLogic;

public class UI_ConditionMixSetInputter : MonoBehaviour
{
    public Toggle uiMainSubMode;
    public UI_ConditionSetManager_MainSub uiCondMainSub;
    public UI_ConditionSetManager_Normal uiCondNormal;

    public void onModeChanged()
    {
        if (uiMainSubMode.isOn)
        {
            uiCondMainSub.gameObject.SetActive(true);
            uiCondNormal.gameObject.SetActive(false);
        }
        else
        {
            uiCondMainSub.gameObject.SetActive(false);
            uiCondNormal.gameObject.SetActive(true);
        }
    }

    public bool check()
    {
        return true;
    }

    public void clear()
    {
        // clear always returns to main-sub mode, with the main-sub manager visible.
        uiMainSubMode.isOn = true;
        uiCondMainSub.clear();
        uiCondNormal.clear();
        uiCondMainSub.gameObject.SetActive(true);
        uiCondNormal.gameObject.SetActive(false);
    }

    public void getValue(ref ConditionMixSet result)
    {
        List<ConditionSet> condSetList = new List<ConditionSet>();

        if (uiMainSubMode.isOn)
        {
            uiCondMainSub.getValue(ref condSetList);
        }
        else
        {
            uiCondNormal.getValue(ref condSetList);
        }

        // The mode flag is stored with the list, so setValue can later route the list back to the
        // same manager.
        result.set(uiMainSubMode.isOn, condSetList);
    }

    public void setValue(ConditionMixSet data)
    {
        this.clear();
        uiMainSubMode.isOn = data.isMainSubMode;

        if (data.isMainSubMode)
        {
            uiCondMainSub.setValue(data.condSetList);
        }
        else
        {
            uiCondNormal.setValue(data.condSetList);
        }

    }
}
