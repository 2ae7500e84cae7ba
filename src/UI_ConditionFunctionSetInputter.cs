/*
 * Edits a ConditionFunctionSet by pairing a condition group with a function group, each of which
 * reads and writes its own part of the set. copy duplicates this editor through the "CreateButton"
 * sibling and loads the duplicate with this editor's current value.
 */
using UnityEngine;
using GameLogic;

public class UI_ConditionFunctionSetInputter : MonoBehaviour
{
    public UI_ConditionGroup uiCond;
    public UI_FunctionGroup uiFunc;

    public bool check()
    {
        // Fails only when both groups are empty; either one alone is enough.
        return !(uiCond.empty && uiFunc.empty);
    }

    public void clear()
    {
        if(uiCond != null)
        uiCond.clear();
        if(uiFunc != null)
        uiFunc.clear();
    }

    public void getValue(ref ConditionFunctionSet result)
    {
        // Replaces whatever the caller passed with a fresh set before filling it; a missing group
        // leaves its part at the new set's default.
        result = new ConditionFunctionSet();
        if (uiCond != null)
        {
            uiCond.getValue(ref result.condSet);
        }
        if (uiFunc != null)
        {
            uiFunc.getValue(ref result.funcList);
        }
    }

    public void setValue(ConditionFunctionSet result)
    {
        // Clears first so that old entries don't stay beside the loaded ones.
        clear();
        if(uiCond != null)
        uiCond.setValue(result.condSet);
        if(uiFunc != null)
        uiFunc.setValue(result.funcList);
    }

    /// <summary>
    /// Returns without effect if there is no parent, no "CreateButton" sibling or no
    /// UI_CreateButton on it.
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
        UI_ConditionFunctionSetInputter inputter = btn.create().GetComponent<UI_ConditionFunctionSetInputter>();
        ConditionFunctionSet cond = new ConditionFunctionSet();
        this.getValue(ref cond);

        inputter.setValue(cond);
    }
}
