/*
 * A tree of named nodes. find walks down from a node, consuming one child key per level, and
 * returns null at the first missing key; getPaths walks up to rebuild the names that lead from the
 * root to this node.
 */
using System.Collections.Generic;

public class NodeData {
    public NodeData parent;
    public bool showAll;
    public string name = string.Empty;
    public string type = string.Empty;
    public Dictionary<string, NodeData> children = new Dictionary<string, NodeData>();

    /// <summary>
    /// Example: for root→a→b, b.getPaths gives [a, b]. The root's name is left out because the walk
    /// stops at the node whose parent has no parent.
    /// </summary>
    public void getPaths(ref List<string> result) {
        if(result == null) {
            result = new List<string>();
        }

        if(name != string.Empty) {
            result.Insert(0, name);
        }

        if(parent != null && parent.parent != null) {
            parent.getPaths(ref result);
        }
    }

    public NodeData find(Queue<string> paths) {
        if(paths.Count == 0) {
            return this;
        }

        string path = paths.Dequeue();
        if(children.ContainsKey(path)) {
            return children[path].find(paths);
        }
        return null;
    }
}
