/*
 * Lets the user pick or edit one condition entry: a button walks a node tree in a popup panel,
 * lists condition methods for the chosen node, and opens an argument input manager. m_state
 * records which stage the panel is in, and onClicked moves it forward or back. Confirming the
 * arguments builds a ConditionEntry from the node path, stores it through writeData and closes the
 * panel. writeData also fills the path, method and description texts. It looks the condition up
 * first among dynamic methods keyed by node name, then among the node type's static conditions,
 * and flags errors or a failed match on the two images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using GameLogic;

public class ConditionEntryButton : UI_NodeButton
{
    /// <summary>
    /// When true, arguments are opened with openBySingleArgs, the format check in _restoreTexts is
    /// skipped, and the description shows the raw argument string.
    /// </summary>
    public bool singleArgsMode = false;
    
    /// <summary>
    /// 条件按钮
    /// </summary>
    public UI_CondButton objCondBtn;
    /// <summary>
    /// 用以输入参数的管理器按钮
    /// </summary>
    public UI_ArgsInputManager objArgsInputManager;
    public UI_MethodBtnPanel objMethodBtnPanel;
    /// <summary>
    /// When true, Start opens the panel at once.
    /// </summary>
    [HideInInspector]
    public bool autoOpen = true;

    /// <summary>
    /// 用于显示节点路径(文本信息)
    /// </summary>
    public Text uiTextPath;
    /// <summary>
    /// 用于显示方法名(文本信息)
    /// </summary>
    public Text uiTextMethod;
    /// <summary>
    /// 用于显示条件完整描述(文本信息)
    /// </summary>
    public Text uiTextDesc;
    /// <summary>
    /// 条件数据出错时显示
    /// </summary>
    public Image uiImgErrorBox;
    /// <summary>
    /// 条件匹配失败时显示
    /// </summary>
    public Image uiImgMatchFailedBox;

    private ConditionEntry _condEntry;
    private UI_MethodBtnPanel _panel;
    //0:打开节点/1:打开方法/2:打开参数
    private int m_state;

    /// <summary>
    /// Arguments from the last written entry, split on commas; _restoreBtn copies them into a queue
    /// to prefill the input manager.
    /// </summary>
    private List<string> _args = new List<string>();
    public ConditionEntry condEntry
    {
        get
        {
            return _condEntry;
        }
    }
    void Start ()
    {
        // Browsing starts from the manager's root node.
        node = m_nodeManager.root;
        if (autoOpen)
        {
            onClicked();
        }
    }
    
    void Update ()
    {
	
	}

    /// <summary>
    /// Resets to the closed state and drops the entry and its arguments; clearChildren removes the
    /// child buttons.
    /// </summary>
    public void clearData()
    {
        m_state = 0;
        _condEntry = null;
        _args.Clear();
        clearChildren();
    }

    public void writeData(ConditionEntry ce)
    {
        clearData();
        _condEntry = ce;
        _restoreTexts(ce);
        // Empty pieces are dropped, so "1,,2" gives the two arguments "1" and "2", and an empty
        // string gives none.
        string[] ss = ce.argsStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in ss)
        {
            _args.Add(item);
        }
    }

    /// <summary>
    /// Steps the panel state. From closed it creates the panel and shows either the node tree
    /// (state 1) or the restored entry with its arguments (state 2). From state 1 it closes the
    /// panel, and from state 2 it goes back to the node tree.
    /// </summary>
    public void onClicked()
    {
        switch (m_state)
        {
            case 0:
                _panel = Instantiate(objMethodBtnPanel);
                EventTriggerListener.Get(_panel.uiCloseBtn.gameObject).onClick += _onCloseBtnClicked;
                // Child buttons are laid out in the new panel's grid, so this must be set before
                // any button is created.
                grid = _panel.uiGrid;

                //若没有条件数据，则打开节点，则设置状态为1
                if (_condEntry == null)
                {
                    m_state = 1;
                    _createNodeBtn(this, node);
                }
                //若有条件数据，则恢复按钮并打开数据输入
                else
                {
                    m_state = 2;
                    _restoreBtn();
                }
                break;
            case 1:
                m_state = 0;
                clearChildren();
                Destroy(_panel.gameObject);
                break;
            case 2:
                m_state = 1;
                clearChildren();
                _createNodeBtn(this, node);
                break;
        }
    }

    /// <summary>
    /// Closing the panel without a saved entry destroys this button as well, so an unfinished new
    /// condition leaves nothing behind.
    /// </summary>
    private void _onCloseBtnClicked()
    {
        m_state = 0;
        clearChildren();
        Destroy(_panel.gameObject);
        if (_condEntry == null)
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Rebuilds the buttons for a stored entry. restore follows the root name plus the entry's
    /// paths to a node button, then the condition is found by name in that node's dynamic methods,
    /// or in its type's static conditions when the node name has no dynamic entry.
    /// </summary>
    private void _restoreBtn()
    {
        List<string> paths = new List<string>();
        paths.Add(m_nodeManager.root.name);
        paths.AddRange(_condEntry.paths);
        UI_NodeButton nb = restore(paths);

        GameLogic.MethodInfo md = null;
        if (m_nodeManager.lobjMethodExDict.ContainsKey(nb.node.name))
        {
            foreach (MethodInfoEx item in m_nodeManager.lobjMethodExDict[nb.node.name].condMethodExList)
            {
                if (item.name == _condEntry.condName)
                {
                    md = item;
                    break;
                }
            }
        }
        else
        {
            foreach (var item in m_nodeManager.lobjTypeDataDict[nb.node.type].condList)
            {
                if (item.name == _condEntry.condName)
                {
                    md = item;
                    break;
                }
            }
        }

        // If no method matched, md stays null, so no condition button is made and no argument
        // input opens.
        UI_CondButton cb = _createCondBtn(nb, md);
        if (cb != null)
        {
            _createArgsInputManagerBtn(cb.transform, cb.parent.node, md, new Queue<string>(_args));
        }
    }

    /// <summary>
    /// Returns how many condition buttons were created for nb; a method is shown when nb.showAll is
    /// set or methodBlockDict lists its name under the node's name.
    /// </summary>
    public override int buildMethodBtn(UI_NodeButton nb)
    {
        int count = 0;
        if (m_nodeManager.lobjMethodExDict.ContainsKey(nb.node.name))
        {
            List<MethodInfoEx> listEx = m_nodeManager.lobjMethodExDict[nb.node.name].condMethodExList;
            nb.grid.padding.left = 50;
            foreach (MethodInfoEx item in listEx)
            {
                if (nb.showAll || (methodBlockDict.ContainsKey(nb.node.name) && methodBlockDict[nb.node.name].condNameList.Contains(item.name)))
                {
                    ++count;
                    _createCondBtn(nb, item);
                }
            }
        }
        else
        {
            List<GameLogic.MethodInfo> list = m_nodeManager.lobjTypeDataDict[nb.node.type].condList;
            nb.grid.padding.left = 50;
            foreach (var item in list)
            {
                if (nb.showAll || (methodBlockDict.ContainsKey(nb.node.name) && methodBlockDict[nb.node.name].condNameList.Contains(item.name)))
                {
                    ++count;
                    _createCondBtn(nb, item);
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Clicking any child node button marks the argument stage, so the next click on this button
    /// returns to the node tree.
    /// </summary>
    protected override void _onNodeBtnClicked(UI_NodeButton nb)
    {
        if (nb != this)
        {
            m_state = 2;
        }
    }

    private UI_CondButton _createCondBtn(UI_NodeButton parent, GameLogic.MethodInfo md)
    {
        if (md == null)
        {
            return null;
        }
        UI_CondButton btn = Instantiate(objCondBtn);
        btn.condData = md;
        parent.addChild(btn);

        btn.GetComponentInChildren<Text>().text = md.name;
        EventTriggerListener.Get(btn.gameObject).onClick += delegate() { _onCondBtnClicked(btn); };

        return btn;
    }

    private UI_ArgsInputManager _createArgsInputManagerBtn(Transform parent, NodeData nd, GameLogic.MethodInfo md, Queue<string> restoreArgs = null)
    {
        UI_ArgsInputManager uiArgsInputManager = Instantiate(objArgsInputManager);
        uiArgsInputManager.transform.SetParent(parent, false);
        uiArgsInputManager.onOkEvent += _onOk;
        if (singleArgsMode)
        {
            uiArgsInputManager.openBySingleArgs(nd, md, restoreArgs);
        }
        else
        {
            uiArgsInputManager.open(nd, md, restoreArgs);
        }
        return uiArgsInputManager;
    }

    private void _onCondBtnClicked(UI_CondButton cb, Queue<string> restoreArgs = null)
    {
        // Only the chosen condition stays under its parent node before its input manager opens.
        cb.parent.clearChildrenExcept(cb.gameObject);
        _createArgsInputManagerBtn(cb.transform, cb.parent.node, cb.condData, restoreArgs);
    }

    /// <summary>
    /// Called by the input manager on confirm, with the chosen node, the condition name and the
    /// argument string.
    /// </summary>
    private void _onOk(NodeData node, string name, string args)
    {
        List<string> pathList = new List<string>();
        node.getPaths(ref pathList);
        ConditionEntry data = LogicManager.buildConditionEntry(pathList, name, args);
        writeData(data);
        // By now _condEntry is set, so closing keeps this button.
        _onCloseBtnClicked();
        uiImgMatchFailedBox.enabled = false;
        uiImgErrorBox.enabled = false;
    }

    /// <summary>
    /// Fills the path, method and description texts for ce. It sets the error image and returns
    /// early when the entry's path, argument format or condition name cannot be matched.
    /// </summary>
    private void _restoreTexts(ConditionEntry ce)
    {
        string path = string.Empty;

        List<string> paths = ce.paths;
        //是子条件
        if (paths.Count == 0)
        {
            paths = ce.target.paths;
            // With neither list holding a path, the texts stay as they were.
            if (paths.Count == 0)
            {
                return;
            }
        }
        // All segments but the last form the path text: paths [a, b, c] give "/a/b", and c becomes
        // the method text.
        for (int i = 0; i < paths.Count - 1; ++i )
        {
            path += "/" + paths[i];
        }
        uiTextPath.text = path;
        string method = paths[paths.Count - 1];
        uiTextMethod.text = method;

        string fullMethodName = method;

        //用于保存找到的条件方法格式
        GameLogic.MethodInfo mi = null;
        LogicNodeManager lnm = LogicNodeManager.instance;
        bool succ = false;

        //优先检查动态类型
        if (lnm.lobjMethodExDict.ContainsKey(fullMethodName))
        {
            foreach (MethodInfoEx tmpData in lnm.lobjMethodExDict[fullMethodName].condMethodExList)
            {
                if (tmpData.name == ce.condName)
                {
                    // Outside single-argument mode, the stored arguments must fit the method's
                    // format, or the entry is flagged as an error.
                    if (!singleArgsMode && !tmpData.checkData(ce.argsStr))
                    {
                        uiImgErrorBox.enabled = true;
                        Debug.LogWarning("配置参数格式不匹配! :" + fullMethodName + "/" + ce.condName + "/" + tmpData.methodName);
                        return;
                    }
                    mi = tmpData;
                    succ = true;
                    break;
                }
            }
        }
        
        //其次检查静态方法
        if (!succ)
        {
            // The whole path, last segment included, is walked from the root to find the node
            // whose type holds the static conditions.
            NodeData nd = lnm.root.find(new Queue<string>(paths));
            if (nd == null)
            {
                uiImgErrorBox.enabled = true;
                Debug.LogWarning("节点路径错误! :" + fullMethodName + "/" + ce.condName + "Path:" + path);
                return;
            }
            List<GameLogic.MethodInfo> listTD = lnm.lobjTypeDataDict[m_nodeManager.root.find(new Queue<string>(paths)).type].condList;
            foreach (GameLogic.MethodInfo tmpData in listTD)
            {
                if (tmpData.name == ce.condName)
                {
                    mi = tmpData;
                    succ = true;
                    break;
                }
            }
        }

        if (!succ)
        {
            uiImgErrorBox.enabled = true;
            Debug.LogWarning("条件方法名错误! :" + fullMethodName + "/" + ce.condName);
            return;
        }
        if (singleArgsMode)
        {
            uiTextDesc.text = mi.name + ":" + ce.argsStr;
        }
        else
        {
            // An empty desc falls back to the method text followed by the condition name.
            string desc = mi.desc == string.Empty ? fullMethodName + mi.name : mi.desc;
            // buildMethodDesc writes the filled description into ce.desc; a false result shows the
            // match-failed image.
            uiImgMatchFailedBox.enabled = !LogicManager.buildMethodDesc(LogicManager.buildArgsFormats(mi.argsFormat), ce.argsStr, desc, out ce.desc);
            uiTextDesc.text = ce.desc;
        }
        
    }
}
