/*
 * Manages a grid of time-range rows. Rows are added empty by the add button or filled by setValue.
 * getValue turns every valid row's comma-separated text into a TimeRange.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UI_TimeRangeManager : MonoBehaviour
{
    public GridLayoutGroup uiGridTimeRangeList;
    public UI_TimeRangeOption objTimeRange;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void clear()
    {
        // Passing true includes inactive rows, both here and in check and getValue.
        UI_TimeRangeOption[] opts = uiGridTimeRangeList.GetComponentsInChildren<UI_TimeRangeOption>(true);
        foreach (UI_TimeRangeOption opt in opts)
        {
            Destroy(opt.gameObject);
        }
    }

    public bool check()
    {
        UI_TimeRangeOption[] opts = uiGridTimeRangeList.GetComponentsInChildren<UI_TimeRangeOption>(true);
        foreach (UI_TimeRangeOption opt in opts)
        {
            if (!opt.check())
            {
                return false;
            }
        }
        return true;
    }

    public void getValue(ref List<TimeRange> resultTimeRangeList)
    {
        resultTimeRangeList = new List<TimeRange>();

        UI_TimeRangeOption[] opts = uiGridTimeRangeList.GetComponentsInChildren<UI_TimeRangeOption>(true);
        foreach (UI_TimeRangeOption opt in opts)
        {
            // Rows that fail their own check give an empty value and are skipped.
            if (opt.value != string.Empty)
            {
                // The value must hold four comma-separated integers, passed in order to the
                // TimeRange constructor; "8,0,18,30" gives TimeRange(8,0,18,30).
                string[] dt = opt.value.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                resultTimeRangeList.Add(new TimeRange(int.Parse(dt[0]), int.Parse(dt[1]), int.Parse(dt[2]), int.Parse(dt[3])));
            }
        }
    }

    public void setValue(List<TimeRange> list)
    {
        clear();

        foreach (TimeRange timeRange in list)
        {
            UI_TimeRangeOption opt = Instantiate(objTimeRange);
            // Each field is written as text in from-hour, from-minute, to-hour, to-minute order.
            opt.argsTimeRange.set(timeRange.fromHour.ToString(), timeRange.fromMinute.ToString(), timeRange.toHour.ToString(), timeRange.toMinute.ToString());
            opt.transform.SetParent(uiGridTimeRangeList.transform, false);
        }
    }

    public void onAddTimeRangeBtnClicked()
    {
        UI_TimeRangeOption opt = Instantiate(objTimeRange);
        opt.transform.SetParent(uiGridTimeRangeList.transform, false);
    }
}
