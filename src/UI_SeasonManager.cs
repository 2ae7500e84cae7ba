/*
 * Maps four toggles to season numbers 0 to 3 and back. clear turns every toggle on, and getValue
 * returns the numbers of the toggles that are on, in ascending order.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_SeasonManager : MonoBehaviour
{
    public UI_Args_Season uiSeason;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void clear()
    {
        uiSeason.uiToggleSpri.isOn = true;
        uiSeason.uiToggleSum.isOn = true;
        uiSeason.uiToggleFall.isOn = true;
        uiSeason.uiToggleWin.isOn = true;
    }

    public void getValue(ref List<int> result)
    {
        result = new List<int>();
        if (uiSeason.uiToggleSpri.isOn) result.Add(0);
        if (uiSeason.uiToggleSum.isOn) result.Add(1);
        if (uiSeason.uiToggleFall.isOn) result.Add(2);
        if (uiSeason.uiToggleWin.isOn) result.Add(3);
    }

    public void setValue(List<int> list)
    {
        // Each toggle reflects whether its number is present; [1,3] turns on only the second and
        // fourth, and an empty list turns all off.
        uiSeason.uiToggleSpri.isOn = list.Contains(0) ? true : false;
        uiSeason.uiToggleSum.isOn = list.Contains(1) ? true : false;
        uiSeason.uiToggleFall.isOn = list.Contains(2) ? true : false;
        uiSeason.uiToggleWin.isOn = list.Contains(3) ? true : false;
    }
}
