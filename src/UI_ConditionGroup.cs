/*
 * Holds a grid of ConditionEntryButton children that together form a condition list. New entries
 * come from uiCreateBtn, and Awake subscribes so that each new entry inherits singleArgsMode.
 * getValue collects the condEntry of every child, including inactive ones, and skips those that
 * have none. setValue clears the grid and rebuilds one entry per condition.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLogic;

public class UI_ConditionGroup : MonoBehaviour
{
    public bool singleArgsMode = false;
    public GridLayoutGroup uiGroup;

    public UI_CreateButton uiCreateBtn;

    /// <summary>
    /// True when no child button, active or inactive, holds a condEntry; buttons without data don't
    /// count.
    /// </summary>
    public bool empty
    {
        get
        {
            foreach (var item in uiGroup.GetComponentsInChildren<ConditionEntryButton>(true))
            {
                if (item.condEntry != null)
                {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the removed buttons still show up
    /// in child queries until then.
    /// </summary>
    public void clear()
    {
        foreach (var item in uiGroup.GetComponentsInChildren<ConditionEntryButton>(true))
        {
            Destroy(item.gameObject);
        }
    }

    public void getValue(ref List<ConditionEntry> result)
    {
        result = new List<ConditionEntry>();
        foreach (var item in uiGroup.GetComponentsInChildren<ConditionEntryButton>(true))
        {
            var cond = item.condEntry;
            if (cond == null)
            {
                continue;
            }

            result.Add(cond);
        }
    }

    /// <summary>
    /// Builds the ConditionSet from the non-null entries, passing 0 as its second argument.
    /// </summary>
    public void getValue(ref ConditionSet result)
    {
        List<ConditionEntry> condList = new List<ConditionEntry>();
        foreach (var item in uiGroup.GetComponentsInChildren<ConditionEntryButton>(true))
        {
            var cond = item.condEntry;
            if (cond == null)
            {
                continue;
            }

            condList.Add(cond);
        }
        result = new ConditionSet(condList, 0);
    }

    /// <summary>
    /// Subscribing in Awake means that entries created later through uiCreateBtn, including those
    /// made by setValue, receive singleArgsMode.
    /// </summary>
    void Awake()
    {
        uiCreateBtn.onCreateEvent += new UI_CreateButton.onCreate(_onCreate);
    }

    void Update()
    {

    }

    public void setValue(List<ConditionEntry> list)
    {
        this.clear();
        foreach (var item in list)
        {
            ConditionEntryButton conEntry = uiCreateBtn.create().GetComponent<ConditionEntryButton>();
            // autoOpen is turned off before writeData for each restored entry.
            conEntry.autoOpen = false;
            conEntry.writeData(item);
        }
    }

    public void setValue(ConditionSet cs)
    {
        this.clear();
        foreach (var item in cs.condList)
        {
            ConditionEntryButton conEntry = uiCreateBtn.create().GetComponent<ConditionEntryButton>();
            conEntry.autoOpen = false;
            conEntry.writeData(item);
        }
    }

    /// <summary>
    /// Returns silently if there is no parent, no "CreateButton" sibling or no UI_CreateButton on
    /// it; otherwise it creates a new group there and loads this group's entries into it.
    /// </summary>
    public void copy()
    {
        if (transform.parent == null)
        {
            return;
        }

        Transform tf = transform.parent.FindChild("CreateButton");
        if (tf == null)
        {
            return;
        }

        UI_CreateButton btn = tf.GetComponent<UI_CreateButton>();
        if (btn == null)
        {
            return;
        }
        UI_ConditionGroup inputter = btn.create().GetComponent<UI_ConditionGroup>();
        List<ConditionEntry> cond = new List<ConditionEntry>();
        this.getValue(ref cond);

        inputter.setValue(cond);
    }

    void _onCreate(GameObject go)
    {
        go.GetComponent<ConditionEntryButton>().singleArgsMode = singleArgsMode;
    }
}
