/*
 * Builds a horizontal row of argument input widgets for one method of a node, one widget per entry
 * in the method's argument format list, and reports the entered arguments when OK is pressed. open
 * or openBySingleArgs clones widget prefabs and passes each to _addInputter, which records it in
 * m_inputterList and parents it under this object. Each widget is placed to the right of the
 * previous one, and the OK button goes after the last. onOkBtnClicked runs check over every
 * recorded widget, joins their values with commas and raises onOkEvent with the node and method
 * stored by the open call, so an open call must come before OK is clicked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using GameLogic;

public class UI_ArgsInputManager : MonoBehaviour
{

    /// <summary>
    /// Prefab templates that are cloned with Instantiate for each argument and never placed
    /// themselves. objInt also serves UInt, Goods, GoodsClass, GoodsIndex, ActionLevel, BuffLevel,
    /// BuffCount and Condition. objFloat serves Double, Limit and openBySingleArgs. objDict serves
    /// every type that is filled from a query dictionary.
    /// </summary>
    public UI_Args_InputField objInt;
    public UI_Args_MinusValue objMinus;
    public UI_Args_InputField objFloat;
    public UI_Args_InputField objString;
    public UI_Args_Bool objBool;
    public UI_Args_Hour objHour;
    public UI_Args_Minute objMinute;
    public UI_Args_Season objSeason;
    public UI_Args_Ratio objRatio;
    public UI_Args_Dropdown objDropdown;
    public UI_Args_ValueRange objIntRange;
    public UI_Args_ValueRange objFloatRange;
    public UI_Args_TimeRange objTimeRange;
    public UI_Args_RatioRange objRatioRange;
    public UI_Args_DropdownRange objDropdownRange;
    public UI_Args_Dict objDict;
    public UI_Args_ValueNull objValueNull;
    public UI_Args_RatioNull objRatioNull;
    public UI_Args_ItemState objItemState;

    /// <summary>
    /// Its local position is set by each open call so that it sits after the last widget in the
    /// row.
    /// </summary>
    public Button uiOkBtn;

    /// <summary>
    /// Method whose name is reported through onOkEvent; set by open and openBySingleArgs.
    /// </summary>
    private MethodInfo m_md;
    /// <summary>
    /// Holds widgets in creation order, which is argument order; check and onOkBtnClicked walk it
    /// in this order, so the joined value string lines up with argsFormatList.
    /// </summary>
    private List<IArgsInputter> m_inputterList = new List<IArgsInputter>();

    /// <summary>
    /// Passed back unchanged as the first argument of onOkEvent.
    /// </summary>
    private NodeData m_node;

    /// <summary>
    /// args is the comma-joined string of every widget's value, in argument order.
    /// </summary>
    public delegate void onOk(NodeData node,string name, string args);
    public event onOk onOkEvent;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Stops at the first widget whose own check fails and returns false without checking the rest;
    /// with no widgets recorded it returns true.
    /// </summary>
    public bool check()
    {
        foreach (var item in m_inputterList)
        {
            if (!item.check())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Records the widget and positions it in the row. The returned RectTransform lets the caller
    /// read the widget's width (sizeDelta.x) for laying out the next one.
    /// </summary>
    RectTransform _addInputter(IArgsInputter ipt, Vector3 pos)
    {
        m_inputterList.Add(ipt);
        // The cast requires every IArgsInputter passed in to be a MonoBehaviour component.
        GameObject go = (ipt as MonoBehaviour).gameObject;
        // Passing false keeps the local transform rather than the world one, so the localPosition
        // set next is measured from this manager.
        go.transform.SetParent(transform, false);
        go.transform.localPosition = pos;

        return go.GetComponent<RectTransform>();
    }

    /// <summary>
    /// Ignores argsFormatList and always creates a single float widget at the origin. The OK button
    /// is placed the widget's width plus 20 units to the right, e.g. width 160 puts it at x = 180.
    /// </summary>
    public void openBySingleArgs(NodeData node,MethodInfo md, Queue<string> restoreArgs = null)
    {
        m_node = node;
        m_md = md;


        RectTransform trans = _addInputter(Instantiate(objFloat), new Vector3(0, 0, 0));
        if (restoreArgs != null)
        {
            trans.GetComponent<IArgsInputter>().restore(restoreArgs);
        }

        uiOkBtn.transform.localPosition = new Vector3(trans.sizeDelta.x + 20.0f, 0, 0);
    }

    /// <summary>
    /// Every entry of md.argsFormatList must be an ArgsInputType name, because Enum.Parse throws on
    /// any other string. len is the running x offset where the next widget starts.
    /// </summary>
    public void open(NodeData node,MethodInfo md, Queue<string> restoreArgs = null)
    {
        m_node = node;
        m_md = md;
        List<string> paraList = md.argsFormatList;
        float len = 0;

        // Position within argsFormatList; the Dropdown cases use it as the key into
        // argsOptionDict.
        int index = 0;
        foreach (string typeName in paraList)
        {
            ArgsInputType it = (ArgsInputType)System.Enum.Parse(typeof(ArgsInputType), typeName);
            RectTransform trans = null;

            switch (it)
            {
                case ArgsInputType.Bool:
                    trans = _addInputter(Instantiate(objBool), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.Int:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.UInt:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.Double:
                    trans = _addInputter(Instantiate(objFloat), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.String:
                    trans = _addInputter(Instantiate(objString), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.Ratio:
                    trans = _addInputter(Instantiate(objRatio), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.Season:
                    trans = _addInputter(Instantiate(objSeason), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.Hour:
                    trans = _addInputter(Instantiate(objHour), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.Minute:
                    trans = _addInputter(Instantiate(objMinute), new Vector3(len, 0, 0));
                    break;
                // Limit reuses the float widget and differs only in the config text it receives;
                // the int-based cases below follow the same pattern with their own config text.
                case ArgsInputType.Limit:
                    trans = _addInputter(Instantiate(objFloat), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "界限值";
                    break;
                case ArgsInputType.TimeRange:
                    trans = _addInputter(Instantiate(objTimeRange), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.IntRange:
                    trans = _addInputter(Instantiate(objIntRange), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.UIntRange:
                    trans = _addInputter(Instantiate(objIntRange), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.DoubleRange:
                    trans = _addInputter(Instantiate(objFloatRange), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.RatioRange:
                    trans = _addInputter(Instantiate(objRatioRange), new Vector3(len, 0, 0));
                    break;
                // Lookup-table cases fill the dictionary widget with the Values of a query
                // dictionary held by the LogicNodeManager or LogicManager singleton.
                case ArgsInputType.Event:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.eventQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.EventClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.eventClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.Scene:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicManager.instance.sceneQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.Goods:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "物件ID";
                    break;
                case ArgsInputType.GoodsClass:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "物件大类";
                    break;
                case ArgsInputType.GoodsIndex:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "物件索引";
                    break;
                case ArgsInputType.Action:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicManager.instance.actionQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.ActionClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicManager.instance.actionClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.ActionLevel:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "行为等级";
                    break;
                case ArgsInputType.Buff:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.buffQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.BuffClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.buffClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.BuffLevel:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "Buff等级";
                    break;
                case ArgsInputType.BuffCount:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "Buff层数";
                    break;
                case ArgsInputType.Item:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.itemQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.ItemClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.itemClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                // ItemLevel and ItemLifeTime use the value-null widget, and ItemDurability and
                // ItemUsageRate use the ratio-null widget, each with its own config text.
                case ArgsInputType.ItemLevel:
                    trans = _addInputter(Instantiate(objValueNull), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "道具等级";
                    break;
                case ArgsInputType.ItemDurability:
                    trans = _addInputter(Instantiate(objRatioNull), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "道具耐久";
                    break;
                case ArgsInputType.ItemLifeTime:
                    trans = _addInputter(Instantiate(objValueNull), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "道具时间(分钟)";
                    break;
                case ArgsInputType.ItemUsageRate:
                    trans = _addInputter(Instantiate(objRatioNull), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "道具用量";
                    break;
                case ArgsInputType.ItemState:
                    trans = _addInputter(Instantiate(objItemState), new Vector3(len, 0, 0));
                    break;
                case ArgsInputType.ItemFormula:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.itemFormulaQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.ItemMakeClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.itemMakeClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.Objective:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.objectiveQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.ObjectiveClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    // ObjectiveClass is the only dictionary case that passes DataType.Name instead
                    // of DataType.ID.
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.objectiveClassQueryDict.Values, UI_Args_Dict.DataType.Name);
                    break;
                case ArgsInputType.Feature:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.featureQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.FeatureMainClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.featureMainClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.FeatureSubClass:
                    trans = _addInputter(Instantiate(objDict), new Vector3(len, 0, 0));
                    trans.GetComponent<UI_Args_Dict>().setDictDatas(LogicNodeManager.instance.featureSubClassQueryDict.Values, UI_Args_Dict.DataType.ID);
                    break;
                case ArgsInputType.Condition:
                    trans = _addInputter(Instantiate(objInt), new Vector3(len, 0, 0));
                    trans.GetComponent<IArgsInputter>().config = "条件表ID";
                    break;
                case ArgsInputType.Minus:
                    trans = _addInputter(Instantiate(objMinus), new Vector3(len, 0, 0));
                    break;
                // Requires md to be a MethodInfoEx that has option data at this argument's index.
                // The option keys are joined with commas and the trailing comma is cut off, e.g.
                // keys Low and High give "Low,High".
                case ArgsInputType.Dropdown:
                    trans = _addInputter(Instantiate(objDropdown), new Vector3(len, 0, 0));
                    string optStr = string.Empty;
                    foreach (var item in (md as MethodInfoEx).argsOptionDict[index].Keys)
                    {
                        optStr += item + ",";
                    }
                    trans.GetComponent<IArgsInputter>().config = optStr.Substring(0,optStr.Length-1);
                    break;
                // Reads two option sets, at index and at index + 1, and joins them with ";"
                // between the sets, e.g. "A,B;C,D". index still advances by one for this widget,
                // like every other widget.
                case ArgsInputType.DropdownRange:
                    trans = _addInputter(Instantiate(objDropdownRange), new Vector3(len, 0, 0));
                    string optStr2 = string.Empty;
                    foreach (var item in (md as MethodInfoEx).argsOptionDict[index].Keys)
                    {
                        optStr2 += item + ",";
                    }
                    optStr2 = optStr2.Substring(0, optStr2.Length - 1) + ";";
                    foreach (var item in (md as MethodInfoEx).argsOptionDict[index+1].Keys)
                    {
                        optStr2 += item + ",";
                    }
                    trans.GetComponent<IArgsInputter>().config = optStr2.Substring(0, optStr2.Length - 1);
                    break;
            }

            // Each widget adds its width plus a 20-unit gap. For example, widths 100 and 150 place
            // the widgets at x = 0 and x = 120 and the OK button at x = 290.
            len += trans.sizeDelta.x + 20.0f;

            // The same restoreArgs queue is handed to each widget in argument order, so its
            // contents must follow that order.
            if (restoreArgs != null)
            {
                trans.GetComponent<IArgsInputter>().restore(restoreArgs);
            }
            index++;
        }

        uiOkBtn.transform.localPosition = new Vector3(len, 0, 0);
    }

    /// <summary>
    /// Does nothing when any widget fails check or when onOkEvent has no subscriber. Values "3" and
    /// "0.5" are sent as "3,0.5".
    /// </summary>
    public void onOkBtnClicked()
    {
        if (check())
        {
            if (onOkEvent != null)
            {
                string paraStr = string.Empty;
                for (int i = 0; i < m_inputterList.Count; i++)
                {
                    IArgsInputter item = m_inputterList[i];
                    paraStr += item.value + ",";
                }
                // With no widgets the string stays empty and the trim is skipped, so onOkEvent
                // receives "".
                if (paraStr.Length > 0)
                {
                    paraStr = paraStr.Substring(0, paraStr.Length - 1);
                }
                onOkEvent(m_node, m_md.name, paraStr);
            }
        }
    }
}
