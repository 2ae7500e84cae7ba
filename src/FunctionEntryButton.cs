/*
 * Shows and edits one stored function entry, which is a node path, a method name and a
 * comma-separated argument string. Clicking this button opens a panel of node buttons starting at
 * the root. Choosing a method adds a function button and an argument editor, and the editor's OK
 * callback builds a new FunctionEntry from the node's path and writes it back through writeData.
 * m_state records whether the panel is closed, at root level or deeper, and onClicked,
 * _onNodeBtnClicked and the close button move it. _restoreTexts checks a stored entry against the
 * node manager's method tables and flags problems with the two boxes.
 */
using UnityEngine;
using System.Collections;
using GameLogic;
using UnityEngine.UI;

public class FunctionEntryButton : UI_NodeButton
{
    /// <summary>
    /// When true, the argument editor is opened with openBySingleArgs, checkData validation is
    /// skipped, and the description shows the method name plus the raw argument string.
    /// </summary>
    public bool singleArgsMode = false;

    public UI_FuncButton objFuncBtn;
    public UI_ArgsInputManager objArgsInputManager;
    public UI_MethodBtnPanel objMethodBtnPanel;

    public Text uiTextPath;
    public Text uiTextMethod;
    public Text uiTextDesc;
    /// <summary>
    /// Switched on when the path, method name or argument format of the entry cannot be resolved.
    /// </summary>
    public Image uiImgErrorBox;
    /// <summary>
    /// Switched on when buildMethodDesc fails to fit the arguments into the method's description
    /// line.
    /// </summary>
    public Image uiImgMatchFailedBox;

    [HideInInspector]
    public bool autoOpen = true;

    /// <summary>
    /// Panel instance that exists only while m_state is 1 or 2. Its grid becomes this button's
    /// grid, so child buttons are placed inside the panel.
    /// </summary>
    UI_MethodBtnPanel _panel;
    FunctionEntry _funcEntry;

    public FunctionEntry funcEntry { get { return _funcEntry; } }

    /// <summary>
    /// Arguments split out of the current entry's argsStr; _restoreBtn hands them to the argument
    /// editor as a new queue.
    /// </summary>
    System.Collections.Generic.List<string> _args = new System.Collections.Generic.List<string>();
    /// <summary>
    /// 0 means no panel, 1 means the panel shows the root level, and 2 means a deeper node or a
    /// restored path is shown.
    /// </summary>
    int m_state = 0;

    // Use this for initialization
    void Start()
    {
        // The walk always starts from the node manager's root.
        node = m_nodeManager.root;
        if (autoOpen)
        {
            onClicked();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void clearData()
    {
        m_state = 0;
        _funcEntry = null;
        _args.Clear();
        clearChildren();
    }

    public void writeData(FunctionEntry fe)
    {
        clearData();
        _funcEntry = fe;
        _restoreTexts(fe);
        // RemoveEmptyEntries drops empty pieces, so "3,,5" gives two arguments and an empty
        // argsStr gives none.
        string[] argsList = fe.argsStr.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string arg in argsList)
        {
            _args.Add(arg);
        }
    }

    /// <summary>
    /// 状态流程：start(0) -->自动clicked --> 1
    /// 状态流程：start(0) --> 手动clicked --> 1
    /// 状态流程：1 --> 自动（1层）clicked --> 0
    /// 状态流程：2 --> 自动（2层）clicked --> 1
    /// 状态流程：2 --> 手动（1层）clicked --> 0
    /// 状态流程：1 --> 手动（2层及更多）clicked --> 2
    /// 状态示意：
    ///     自动（1层）           自动（2层）
    ///  |-----------------|----------------|
    ///        手动（1层）         手动（2层及更多）
    /// </summary>
    public void onClicked()
    {
        switch (m_state)
        {
            case 0:
                _panel = Instantiate(objMethodBtnPanel);
                // The close handler is attached to each new panel instance, because the panel is
                // destroyed whenever the state returns to 0.
                EventTriggerListener.Get(_panel.uiCloseBtn.gameObject).onClick += _onCloseBtnClicked;
                grid = _panel.uiGrid;
                // With no stored entry, only the root level is built. With an entry, its saved
                // path and arguments are replayed instead.
                if (_funcEntry == null)
                {
                    m_state = 1;
                    _createNodeBtn(this, node);
                }
                else
                {
                    m_state = 2;
                    _restoreBtn();
                }
                break;
            // A second click while at root level closes the panel.
            case 1:
                m_state = 0;
                clearChildren();
                Destroy(_panel.gameObject);
                break;
            // From a deeper level, a click returns to the root level and keeps the panel open.
            case 2:
                m_state = 1;
                clearChildren();
                _createNodeBtn(this, node);
                break;
        }
    }

    void _onCloseBtnClicked()
    {
        m_state = 0;
        clearChildren();
        Destroy(_panel.gameObject);
        // A button that never received an entry is removed completely when its panel closes. _onOk
        // calls writeData before this, so a saved button survives.
        if (_funcEntry == null)
        {
            Destroy(gameObject);
        }
    }

    void _restoreBtn()
    {
        System.Collections.Generic.List<string> paths = new System.Collections.Generic.List<string>();
        // The restore walk begins at the root, so the root's name is placed ahead of the entry's
        // own path.
        paths.Add(m_nodeManager.root.name);
        paths.AddRange(_funcEntry.paths);

        UI_NodeButton nb = restore(paths);
        MethodInfo lmd = null;
        // Methods registered under the node's name take priority; otherwise the generic methods of
        // the node's type are searched. If neither has funcName, lmd stays null and no function
        // button or editor is made.
        if (m_nodeManager.lobjMethodExDict.ContainsKey(nb.node.name))
        {
            foreach (MethodInfoEx md in m_nodeManager.lobjMethodExDict[nb.node.name].funcMethodExList)
            {
                if (md.name == _funcEntry.funcName)
                {
                    lmd = md;
                    break;
                }
            }
        }
        else
        {
            foreach (MethodInfo md in m_nodeManager.lobjTypeDataDict[nb.node.type].funcList)
            {
                if (md.name == _funcEntry.funcName)
                {
                    lmd = md;
                    break;
                }
            }
        }

        UI_FuncButton fb = _createFuncBtn(nb, lmd);
        if (fb != null)
        {
            // A new queue is built from _args, so the list itself is not handed to the editor.
            _createArgsInputManagerBtn(fb.transform, fb.parent.node, lmd, new System.Collections.Generic.Queue<string>(_args));
        }
    }

    /// <summary>
    /// Returns how many function buttons were added. Every method is shown when showAll is set;
    /// otherwise only the names listed in methodBlockDict for this node are shown. Because
    /// &amp;&amp; binds tighter than ||, the lookup only matters when showAll is false.
    /// </summary>
    public override int buildMethodBtn(UI_NodeButton nb)
    {
        int btnCount = 0;
        if (m_nodeManager.lobjMethodExDict.ContainsKey(nb.node.name))
        {
            System.Collections.Generic.List<MethodInfoEx> lmd = m_nodeManager.lobjMethodExDict[nb.node.name].funcMethodExList;
            nb.grid.padding.left = 50;
            foreach (MethodInfoEx md in lmd)
            {
                if (nb.showAll || methodBlockDict.ContainsKey(nb.node.name) && methodBlockDict[nb.node.name].funcNameList.Contains(md.name))
                {
                    btnCount++;
                    _createFuncBtn(nb, md);
                }
            }
        }
        else
        {
            System.Collections.Generic.List<MethodInfo> lmd = m_nodeManager.lobjTypeDataDict[nb.node.type].funcList;
            nb.grid.padding.left = 50;
            foreach (MethodInfo md in lmd)
            {
                if (nb.showAll || methodBlockDict.ContainsKey(nb.node.name) && methodBlockDict[nb.node.name].funcNameList.Contains(md.name))
                {
                    btnCount++;
                    _createFuncBtn(nb, md);
                }
            }
        }
        return btnCount;
    }

    protected override void _onNodeBtnClicked(UI_NodeButton nb)
    {
        // A click on any child node marks the view as deeper, so the next click on this button
        // goes back to root level instead of closing.
        if (nb != this)
        {
            m_state = 2;
        }
    }

    UI_FuncButton _createFuncBtn(UI_NodeButton parent, MethodInfo md)
    {
        if (md == null)
        {
            return null;
        }

        UI_FuncButton btn = Instantiate(objFuncBtn);
        btn.funcData = md;
        parent.addChild(btn);
        btn.GetComponentInChildren<Text>().text = md.name;

        // The lambda captures this particular btn, so each button reports itself.
        EventTriggerListener.Get(btn.gameObject).onClick += () => { _onFuncBtnClicked(btn); };
        return btn;
    }

    UI_ArgsInputManager _createArgsInputManagerBtn(Transform parent, NodeData nd, MethodInfo md, System.Collections.Generic.Queue<string> restoreArgs = null)
    {
        UI_ArgsInputManager im = Instantiate(objArgsInputManager);
        im.transform.SetParent(parent, false);
        im.onOkEvent += _onOk;
        if (singleArgsMode) im.openBySingleArgs(nd, md, restoreArgs);
        else im.open(nd, md, restoreArgs);
        return im;
    }

    void _onFuncBtnClicked(UI_FuncButton fb, System.Collections.Generic.Queue<string> restoreArgs = null)
    {
        // Only the chosen function button is kept among its siblings, and the argument editor is
        // then attached beneath it.
        fb.parent.clearChildrenExcept(fb.gameObject);
        _createArgsInputManagerBtn(fb.transform, fb.parent.node, fb.funcData, restoreArgs);
    }

    //参数编辑区保存按钮点击时回调
    void _onOk(NodeData node, string name, string args)
    {
        // The saved entry's path comes from the edited node, then writeData refreshes the texts
        // and argument list before the panel closes. Both boxes are switched off last, after
        // writeData has run _restoreTexts.
        System.Collections.Generic.List<string> paths = new System.Collections.Generic.List<string>();
        node.getPaths(ref paths);
        FunctionEntry fe = LogicManager.buildFunctionEntry(paths, name, args);
        writeData(fe);
        _onCloseBtnClicked();

        uiImgMatchFailedBox.enabled = false;
        uiImgErrorBox.enabled = false;
    }

    void _restoreTexts(FunctionEntry fe)
    {
        string path = string.Empty;
        System.Collections.Generic.List<string> paths = fe.paths;
        if (paths.Count == 0)
        {
            // Falls back to the target's path when the entry carries none of its own.
            paths = fe.target.paths;
        }
        // Joins every element except the last with a leading slash. For ["a","b","c"] the path
        // text is "/a/b", and "c" becomes methodName below.
        for (int i = 0; i < paths.Count - 1; i++)
        {
            path = path + "/" + paths[i];
        }
        uiTextPath.text = path;
        uiTextDesc.text = fe.desc;

        string methodName = paths[paths.Count - 1];
        uiTextMethod.text = methodName;

        LogicNodeManager nm = LogicNodeManager.instance;

        MethodInfo lmd = null;
        bool flag = false;
        // First looks for a table of extra methods keyed by the last path element.
        if (nm.lobjMethodExDict.ContainsKey(methodName))
        {
            foreach (MethodInfoEx md in nm.lobjMethodExDict[methodName].funcMethodExList)
            {
                if (md.name == fe.funcName)
                {
                    // In multi-argument mode, an argument string that fails checkData stops here.
                    // The path and method texts are already set, and the description keeps
                    // fe.desc.
                    if (!singleArgsMode && !md.checkData(fe.argsStr))
                    {
                        uiImgErrorBox.enabled = true;
                        Debug.LogWarning("配置参数格式不匹配! :" + methodName + "/" + fe.funcName + "/" + md.methodName);
                        return;
                    }
                    lmd = md;
                    flag = true;
                    break;
                }
            }
        }

        if (!flag)
        {
            // The full path is resolved from the root; an unknown path flags the error box and
            // stops.
            NodeData targetNode = nm.root.find(new System.Collections.Generic.Queue<string>(paths));
            if (targetNode == null)
            {
                uiImgErrorBox.enabled = true;
                Debug.LogWarning("节点路径错误! :" + methodName + "/" + fe.funcName + "Path:" + path);
                return;
            }

            //如果方法名不是预定义方法，则检查它是否是是通用方法
            foreach (MethodInfo md in nm.lobjTypeDataDict[m_nodeManager.root.find(new System.Collections.Generic.Queue<string>(paths)).type].funcList)
            {
                if (md.name == fe.funcName)
                {
                    lmd = md;
                    flag = true;
                    break;
                }
            }
        }

        //既不是预定义方法，也不是通用方法
        if (!flag)
        {
            uiImgErrorBox.enabled = true;
            Debug.LogWarning("效果方法名错误! :" + methodName + "/" + fe.funcName);
            return;
        }
        else
        {   //方法名正常，还需要检查描述模块这个方法参数是否匹配
            if (singleArgsMode)
            {
                uiTextDesc.text = lmd.name + ":" + fe.argsStr;
            }
            else
            {
                // When the method has no description, the node name joined with the method name is
                // used as the line to fill in. buildMethodDesc writes fe.desc through out and
                // returns false on a mismatch, which turns on the match-failed box.
                string testLine = lmd.desc == string.Empty ? methodName + lmd.name : lmd.desc;
                uiImgMatchFailedBox.enabled = !LogicManager.buildMethodDesc(
                    LogicManager.buildArgsFormats(lmd.argsFormat)
                    , fe.argsStr
                    , testLine
                    , out fe.desc);
                uiTextDesc.text = fe.desc;
            }

        }
    }
}
