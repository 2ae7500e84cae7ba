/*
 * Browses a NodeData tree. Each button shows one node and holds its child buttons in a grid, and
 * clicking a button rebuilds the level below it. methodBlockDict filters which children and "方法"
 * method entries appear. Nodes marked showAll (or under such a node) and nodes whose condition or
 * function names are listed stay visible; with no dictionary, everything shows. Child buttons are
 * copies of the objNodeBtn prefab, and their clicks go back to the button that created them, so
 * its dictionary and overrides govern the whole tree.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UI_NodeButton : MonoBehaviour {
    public UI_NodeButton       objNodeBtn;
    public GridLayoutGroup     grid;
    public NodeData            node;

    public UI_NodeButton       parent;

    public bool                isMethodNode;
    public Dictionary<string, LogicNodeManager.MethodBlockInfo> methodBlockDict;
    protected LogicNodeManager m_nodeManager;

    public bool showAll;

    void Awake() {
        m_nodeManager = LogicNodeManager.instance;
    }

    void Update() {

    }

    public UI_NodeButton findChild(string nodeName) {
        // Searches every active descendant button, not only direct children, and returns the first
        // whose node name matches.
        foreach (UI_NodeButton n in grid.GetComponentsInChildren<UI_NodeButton>()) {
            if (n.node.name == nodeName) {
                return n;
            }
        }
        return null;
    }
    /// <summary>
    /// Rebuilds a chain of buttons along a path of child names and returns the deepest one.
    /// paths[0] stands for this button's own node, so the chain starts with a copy of that node.
    /// With ["root", "a", "b"], buttons for root, a and b are nested in turn. An unknown name stops
    /// the walk at the last button built.
    /// </summary>
    public UI_NodeButton restore(List<string> paths) {
        var curNode = node;
        var curNodeBtn = _createNodeBtn(this, curNode);
        for (int i = 1;i < paths.Count;++i) {
            string name = paths[i];
            if (!curNode.children.TryGetValue(name, out curNode)) {
                break;
            }
            curNodeBtn = _createNodeBtn(curNodeBtn, curNode);
            if (m_nodeManager.lobjTypeDataDict.ContainsKey(curNode.type)) {
                // On the last path step, a node with known type data and with children, none of
                // them named like the node itself, gets an extra "方法" method button, and that
                // button is returned.
                if (curNode.children.Count > 0 && !curNode.children.ContainsKey(name)) {
                    if (i == paths.Count - 1) {
                        curNodeBtn = _createNodeBtn(curNodeBtn, curNodeBtn.node);
                        curNodeBtn.GetComponentInChildren<Text>().text = "方法";
                        curNodeBtn.isMethodNode = true;
                    }
                }
            }
        }
        return curNodeBtn;
    }
    public void clearChildrenExcept(GameObject go) {
        if (grid == null) {
            return;
        }
        // Because Destroy is deferred, childCount does not shrink during the loop, so every index
        // stays valid.
        for (int i = 0;i < grid.transform.childCount;++i) {
			GameObject obj = grid.transform.GetChild(i).gameObject;
            if (obj != go) {
				Destroy(obj);
            }
        }
    }
    public void clearChildren() {
        if (grid == null) {
            return;
        }
        for (int i = 0;i < grid.transform.childCount;++i) {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
    }
    public void addChild(UI_NodeButton nb) {
        nb.parent = this;
        // With worldPositionStays false, the child keeps its local layout values and the grid can
        // place it.
        nb.transform.SetParent(grid.transform, false);
    }

    public void addChild(UI_CondButton cb) {
        cb.parent = this;
        cb.transform.SetParent(grid.transform, false);
    }
    public void addChild(UI_FuncButton fb) {
        fb.parent = this;
        fb.transform.SetParent(grid.transform, false);
    }

    public void onNodeClicked(UI_NodeButton nb) {
        // Siblings of the clicked button are destroyed and its own children rebuilt, so only one
        // branch per level stays expanded.
        if (nb.parent != null) {
            nb.parent.clearChildrenExcept(nb.gameObject);
        }
        nb.clearChildren();
        // showAll is also set when any ancestor is marked showAll in the dictionary.
        if (!nb.showAll) {
            if (_checkNodeIsShowAll(nb.node)) {
                nb.showAll = true;
            }
        }
        if (nb.node != null) {
            _onNodeBtnClicked(nb);
            // Branches: a method node builds method buttons when its type is known; a leaf builds
            // method buttons; a showAll node lists every child plus a method entry; otherwise only
            // visible children and a visible method entry are shown.
            if (nb.isMethodNode) {
                if (m_nodeManager.lobjTypeDataDict.ContainsKey(nb.node.type)) {
                    buildMethodBtn(nb);
                }
            } else if (nb.node.children.Count == 0) {
                buildMethodBtn(nb);
            } else if (nb.showAll) {
                if (m_nodeManager.lobjTypeDataDict.ContainsKey(nb.node.type)) {
                    var mBtn = _createNodeBtn(nb, nb.node);
                    mBtn.GetComponentInChildren<Text>().text = "方法";
                    mBtn.isMethodNode = true;
                    mBtn.showAll = true;
                }
                foreach (var child in nb.node.children) {
                    var btn = _createNodeBtn(nb, child.Value);
                    btn.showAll = true;
                }
            } else {
                // This branch is reached only when showAll is false, which requires
                // methodBlockDict to be set, so the unchecked dictionary reads below rely on that.
                if (_checkNodeMethodVisible(nb.node)) {
                    var mBtn = _createNodeBtn(nb, nb.node);
                    mBtn.GetComponentInChildren<Text>().text = "方法";
                    mBtn.isMethodNode = true;
                }
                foreach (var child in nb.node.children) {
                    if (_checkNodeIsShowAll(child.Value)) {
                        var btn = _createNodeBtn(nb, child.Value);
                        btn.showAll = true;
                    } else if (_checkNodeVisible(child.Value)) {
                        _createNodeBtn(nb, child.Value);
                    }
                }
            }
        }
    }
    /// <summary>
    /// No dictionary means everything is shown. Otherwise the parents are walked upwards, so if "a"
    /// is marked showAll, a grandchild "a/b/c" is too.
    /// </summary>
    bool _checkNodeIsShowAll(NodeData node) {
        var visible = methodBlockDict != null;
        if (!visible) {
            return true;
        }
        if (methodBlockDict.ContainsKey(node.name) && methodBlockDict[node.name].showAll) {
            return true;
        }
        if (node.parent != null) {
            return _checkNodeIsShowAll(node.parent);
        }
        return false;
    }
    bool _checkNodeMethodVisible(NodeData node) {
        if (!m_nodeManager.lobjTypeDataDict.ContainsKey(node.type)) {
            return false;
        }
        // A method-ex entry for the node name takes precedence over the type's own condition or
        // function list.
        if (methodBlockDict.ContainsKey(node.name)) {
            var info = methodBlockDict[node.name];
            if (this is ConditionEntryButton) {
                if (m_nodeManager.lobjMethodExDict.ContainsKey(node.name)) {
                    var l = m_nodeManager.lobjMethodExDict[node.name].condMethodExList;
                    foreach (var ex in l) {
                        if (info.condNameList.Contains(ex.name)) {
                            return true;
                        }
                    }
                } else {
                    var l = m_nodeManager.lobjTypeDataDict[node.type].condList;
                    foreach (var m in l) {
                        if (info.condNameList.Contains(m.name)) {
                            return true;
                        }
                    }
                }
            } else if (this is FunctionEntryButton) {
                if (m_nodeManager.lobjMethodExDict.ContainsKey(node.name)) {
                    var l = m_nodeManager.lobjMethodExDict[node.name].funcMethodExList;
                    foreach (var ex in l) {
                        if (info.funcNameList.Contains(ex.name)) {
                            return true;
                        }
                    }
                } else {
                    var l = m_nodeManager.lobjTypeDataDict[node.type].funcList;
                    foreach (var m in l) {
                        if (info.funcNameList.Contains(m.name)) {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// A node is visible if it or any descendant has a visible method, so branches that lead to
    /// allowed methods are kept.
    /// </summary>
    bool _checkNodeVisible(NodeData node) {
        if (_checkNodeMethodVisible(node)) {
            return true;
        }
        foreach (var child in node.children) {
            if (_checkNodeVisible(child.Value)) {
                return true;
            }
        }
        return false;
    }

    protected UI_NodeButton _createNodeBtn(UI_NodeButton parent, NodeData node) {
        UI_NodeButton btn = (UI_NodeButton)Instantiate(objNodeBtn);
        btn.node = node;
        parent.addChild(btn);
        btn.GetComponentInChildren<Text>().text = node.name;
        // The closure captures btn and calls onNodeClicked on this instance, not on the new
        // button.
        EventTriggerListener.Get(btn.gameObject).onClick += delegate() {
            onNodeClicked(btn);
        };
        return btn;
    }

    /// <summary>
    /// The base builds nothing and reports 0.
    /// </summary>
    public virtual int buildMethodBtn(UI_NodeButton nb) {
        return 0;
    }
    protected virtual void _onNodeBtnClicked(UI_NodeButton nb) {

    }
}
