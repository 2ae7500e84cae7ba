/*
 * Draws the nodes and paths of Map.instance as instantiated prefabs parented under this object:
 * one per node and one LineRenderer per path, each keyed by the map object it shows. Awake
 * subscribes to the map's add, remove and clear notifications so the display tracks changes. While
 * visible is false those handlers do nothing, and Update clears or rebuilds the whole display when
 * visible changes.
 */
using UnityEngine;
using System.Collections.Generic;
using GameLogic;

public class PathsViewer : MonoBehaviour
{
    public GameObject m_pathObj;
    public GameObject m_nodeObj;

    public bool visible = true;
    private bool m_visibleFlag = true;

    Dictionary<Map.Node, GameObject> m_nodeObjs = new Dictionary<Map.Node, GameObject>();
    Dictionary<Map.Path, GameObject> m_pathObjs = new Dictionary<Map.Path, GameObject>();

    /// <summary>
    /// Inspector read-outs refreshed each frame, showing the drawn counts beside the map's own
    /// counts.
    /// </summary>
    public int showPath = 0;
    public int path = 0;

    public int showNode = 0;
    public int node = 0;

    public void init()
    {

    }

    void Awake()
    {
        //msg register
        Map.instance.registerEvent( _onAddPath, _onRemovePath, _onAddNode, _onRemoveNode, _onClear);
    }

    void Update()
    {
        _updateVisible();
        showPath = m_pathObjs.Count;
        showNode = m_nodeObjs.Count;
        path = Map.instance.paths.Count;
        node = Map.instance.nodes.Count;
    }

    /// <summary>
    /// Adds a display object for every current node and path without clearing first, so
    /// _updateVisible calls it only after _onClear has run.
    /// </summary>
    public void build()
    {
        foreach (var node in Map.instance.nodes.Values)
        {
            _onAddNode(node);
        }

        foreach (var path in Map.instance.paths)
        {
            _onAddPath(path);
        }
    }

    void _updateVisible()
    {
        // m_visibleFlag records what is currently drawn, so a change of visible is acted on once,
        // at the next Update.
        if (m_visibleFlag && !visible)
        {
            _onClear();
            m_visibleFlag = false;
        }
        else if (!m_visibleFlag && visible)
        {
            build();
            m_visibleFlag = true;
        }
    }

    void _onAddPath(Map.Path path)
    {
        if (!visible)
            return;

        var pathObject = Instantiate(m_pathObj) as GameObject;
        m_pathObjs[path] = pathObject;
        pathObject.transform.SetParent(transform);

        LineRenderer renderer = pathObject.GetComponent<LineRenderer>();
        renderer.sortingLayerName = "System";

        // Only positions 0 and 1 are set, to the two end nodes of the path.
        renderer.SetPosition(0, path.nodeA.position);
        renderer.SetPosition(1, path.nodeB.position);
    }

    void _onRemovePath(Map.Path path)
    {
        if (!visible)
            return;

        // The indexer throws if the path has no display object, so a removal depends on the
        // matching add having been drawn.
        Destroy(m_pathObjs[path]);
        m_pathObjs.Remove(path);
    }

    void _onAddNode(Map.Node node)
    {
        if (!visible)
            return;

        var tmpObj = Instantiate(m_nodeObj, node.position, new Quaternion()) as GameObject;
        m_nodeObjs[node] = tmpObj;
        tmpObj.transform.SetParent(transform);
    }

    void _onRemoveNode(Map.Node node)
    {
        if (!visible)
            return;

        Destroy(m_nodeObjs[node]);
        m_nodeObjs.Remove(node);
    }

    void _onClear()
    {
        foreach (var go in m_nodeObjs.Values)
        {
            Destroy(go);
        }

        foreach (var go in m_pathObjs.Values)
        {
            Destroy(go);
        }

        m_nodeObjs.Clear();
        m_pathObjs.Clear();
    }
}
