/*
 * Keeps one shared graph of nodes joined by straight paths, built by adding walkable lines and
 * single nodes, and answers shortest-path and vertical-projection queries over it.
 * addMainPathByLine collects the points where a new line meets the graph, sorts them from a to b,
 * and links them with _getNodeAt, which reuses or splits what is already there. Node and path
 * additions and path removals go through _addNode, _addPath and _removePath, which keep each
 * node's paths list and m_paths in step and fire the events given to registerEvent.
 * removeSingleNode and clear drop nodes directly and fire their own events.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 场景内的行走路径图：路面(水平)与楼梯(倾斜)组成的线段网，相交处共用节点。
/// </summary>
public class Map
{
    #region singleton
    private static Map m_instance = null;

    public static Map instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new Map();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// The constructor is private, so the instance property is the only way to get a Map.
    /// </summary>
    Map() { }
    #endregion

    public class Node
    {
        public int id;
        public Vector2 position;
        // 被阻挡的节点(如关闭的门)不能穿过，只能作为终点
        public bool obstructed;
        /// <summary>
        /// Every path that touches this node; _addPath and _removePath keep it in step with
        /// m_paths.
        /// </summary>
        public List<Path> paths = new List<Path>();
    }

    public class Path
    {
        public Node nodeA;
        public Node nodeB;
        /// <summary>
        /// Straight-line length between the two nodes, set once in _addPath and used as the edge
        /// weight in getShortestPathPoints.
        /// </summary>
        public float length;

        /// <summary>
        /// Any node other than nodeA, even one not on this path, gives nodeA.
        /// </summary>
        public Node other(Node node)
        {
            return node == nodeA ? nodeB : nodeA;
        }
    }

    public delegate void onPathDelegate(Path path);
    public delegate void onNodeDelegate(Node node);
    public delegate void onClearDelegate();
    /// <summary>
    /// Each event is null until a handler is registered, which is why every raise is guarded by a
    /// null check.
    /// </summary>
    private event onPathDelegate _onAddPathEvent;
    private event onPathDelegate _onRemovePathEvent;
    private event onNodeDelegate _onAddNodeEvent;
    private event onNodeDelegate _onRemoveNodeEvent;
    private event onClearDelegate _onClearEvent;

    // Points closer than this are one point; a line end this close to a path joins it.
    const float EPS = 0.01f;

    private Dictionary<int, Node> m_nodes = new Dictionary<int, Node>();
    private List<Path> m_paths = new List<Path>();
    /// <summary>
    /// clear does not reset this counter, so node ids keep rising after a clear and are never
    /// reused.
    /// </summary>
    private int m_nextId = 0;

    public Dictionary<int, Node> nodes { get { return m_nodes; } }
    public List<Path> paths { get { return m_paths; } }

    public void registerEvent(onPathDelegate addPath, onPathDelegate removePath, onNodeDelegate addNode, onNodeDelegate removeNode, onClearDelegate clear)
    {
        this._onAddPathEvent += addPath;
        this._onRemovePathEvent += removePath;
        this._onAddNodeEvent += addNode;
        this._onRemoveNodeEvent += removeNode;
        this._onClearEvent += clear;
    }

    /// <summary>
    /// No per-node or per-path remove events fire here; listeners learn of the clear only through
    /// the clear event.
    /// </summary>
    public void clear()
    {
        m_nodes.Clear();
        m_paths.Clear();
        if (_onClearEvent != null)
            _onClearEvent();
    }

    /// <summary>
    /// 添加一条可行走线段，与已有线段相交或相接处拆分并共用节点
    /// </summary>
    public void addMainPathByLine(Vector2 a, Vector2 b)
    {
        // All points where the line meets the graph are collected first, then placed (splitting
        // the paths they fall on) and joined in order from a to b.
        List<Vector2> points = new List<Vector2>() { a, b };
        // Existing nodes within EPS of the line become split points, so the new line passes
        // through them instead of running beside them.
        foreach (Node node in m_nodes.Values)
        {
            if (_distanceToSegment(node.position, a, b) <= EPS)
                points.Add(node.position);
        }
        foreach (Path path in m_paths)
        {
            Vector2[] cross;
            if (Func.isTwoLineIntersect(a, b, path.nodeA.position, path.nodeB.position, out cross) == Func.CrossType.CROSS)
                points.Add(cross[0]);
        }
        // Points are sorted by their dot product with b - a. For a=(0,0), b=(10,0), points at x=7
        // and x=3 get keys 70 and 30, so the point at x=3 is linked first.
        Vector2 dir = b - a;
        points.Sort((p, q) => ((p.x - a.x) * dir.x + (p.y - a.y) * dir.y).CompareTo((q.x - a.x) * dir.x + (q.y - a.y) * dir.y));

        Node last = null;
        foreach (Vector2 p in points)
        {
            // _getNodeAt merges points within EPS of each other into one node, so the node != last
            // test skips zero-length links. The existing-path test also keeps a line added twice
            // from doubling its paths.
            Node node = _getNodeAt(p);
            if (last != null && node != last && last.paths.Find(path => path.other(last) == node) == null)
                _addPath(last, node);
            last = node;
        }
    }

    /// <summary>
    /// 从pos垂直向下投影到最近的路径上
    /// </summary>
    public bool getVerticalLineIntersection(Vector2 pos, ref Vector2 hit)
    {
        return _verticalIntersection(pos, ref hit, false);
    }

    /// <summary>
    /// 从pos垂直向上或向下投影到最近的路径上
    /// </summary>
    public bool getVerticalLineIntersectionEx(Vector2 pos, ref Vector2 hit)
    {
        return _verticalIntersection(pos, ref hit, true);
    }

    /// <summary>
    /// 在pos所在的路径上插入节点(拆分该路径)，pos不在路径上时返回null
    /// </summary>
    public Node addSingleNode(Vector2 pos, bool obstructed = true)
    {
        Path target = null;
        // Starting at EPS means only paths within EPS of pos qualify; among those, the nearest one
        // is split.
        float best = EPS;
        foreach (Path path in m_paths)
        {
            float d = _distanceToSegment(pos, path.nodeA.position, path.nodeB.position);
            if (d <= best)
            {
                best = d;
                target = path;
            }
        }
        if (target == null)
            return null;

        Node node = _splitPath(target, pos);
        node.obstructed = obstructed;
        return node;
    }

    /// <summary>
    /// 移除节点并把它两侧的路径重新连起来；连接多于两条路径的节点只在force时移除
    /// </summary>
    public void removeSingleNode(Node node, bool force)
    {
        // A node is ignored when it is null or no longer in the map. A node with more than two
        // paths stays unless force is set.
        if (node == null || !m_nodes.ContainsKey(node.id) || (node.paths.Count > 2 && !force))
            return;

        List<Node> ends = new List<Node>();
        // The list is copied because _removePath removes entries from node.paths during the loop.
        foreach (Path path in node.paths.ToArray())
        {
            ends.Add(path.other(node));
            _removePath(path);
        }
        m_nodes.Remove(node.id);
        if (_onRemoveNodeEvent != null)
            _onRemoveNodeEvent(node);

        // Only a node with exactly two distinct neighbours is bridged. Forcing out a junction
        // leaves its neighbours unlinked, and removing an end node leaves nothing to join.
        if (ends.Count == 2 && ends[0] != ends[1])
            _addPath(ends[0], ends[1]);
    }

    /// <summary>
    /// 最短路径(Dijkstra)，不穿过被阻挡的节点，返回的点都加上offset
    /// </summary>
    public bool getShortestPathPoints(Node from, Node to, out Vector3[] points, Vector2 offset)
    {
        // dist holds the best distance found so far for each reached node; prev holds the node it
        // was reached from.
        Dictionary<Node, float> dist = new Dictionary<Node, float>();
        Dictionary<Node, Node> prev = new Dictionary<Node, Node>();
        List<Node> open = new List<Node>() { from };
        dist[from] = 0;
        while (open.Count > 0)
        {
            Node cur = open[0];
            foreach (Node n in open)
            {
                if (dist[n] < dist[cur])
                    cur = n;
            }
            open.Remove(cur);
            // Once the goal is the nearest open node, its distance is final, so the search stops
            // early.
            if (cur == to)
                break;

            foreach (Path path in cur.paths)
            {
                Node next = path.other(cur);
                // An obstructed node can be the goal but is never passed through. The start node
                // is not checked.
                if (next.obstructed && next != to)
                    continue;
                float d = dist[cur] + path.length;
                float old;
                // A node reached for the first time is opened; an already known node is updated
                // only by a strictly shorter distance.
                if (!dist.TryGetValue(next, out old))
                    open.Add(next);
                else if (d >= old)
                    continue;
                dist[next] = d;
                prev[next] = cur;
            }
        }

        if (!dist.ContainsKey(to))
        {
            points = null;
            return false;
        }
        List<Vector3> list = new List<Vector3>();
        // The loop walks prev back from to until it reaches from, which has no prev. Inserting at
        // the front orders the points from start to goal, with z left at 0. When from == to, the
        // result is a single point.
        for (Node n = to; n != null; n = prev.ContainsKey(n) ? prev[n] : null)
        {
            list.Insert(0, new Vector3(n.position.x + offset.x, n.position.y + offset.y));
        }
        points = list.ToArray();
        return true;
    }

    /// <summary>
    /// Each non-vertical path spanning pos.x is interpolated at pos.x. For pa=(0,0), pb=(10,5),
    /// pos=(4,10), y = 5*4/10 = 2, giving d=8 and hit=(4,2). Unless upward is set, paths above pos
    /// are skipped. hit is left untouched when nothing is found.
    /// </summary>
    bool _verticalIntersection(Vector2 pos, ref Vector2 hit, bool upward)
    {
        bool found = false;
        float best = 0;
        foreach (Path path in m_paths)
        {
            Vector2 pa = path.nodeA.position;
            Vector2 pb = path.nodeB.position;
            // Vertical paths, and paths beside pos, have no single point straight under it.
            if (pa.x == pb.x || pos.x < Mathf.Min(pa.x, pb.x) || pos.x > Mathf.Max(pa.x, pb.x))
                continue;
            float y = pa.y + (pb.y - pa.y) * (pos.x - pa.x) / (pb.x - pa.x);
            if (y > pos.y && !upward)
                continue;
            float d = Mathf.Abs(pos.y - y);
            if (!found || d < best)
            {
                found = true;
                best = d;
                hit = new Vector2(pos.x, y);
            }
        }
        return found;
    }

    /// <summary>
    /// The first node or path within EPS wins, not the nearest one.
    /// </summary>
    Node _getNodeAt(Vector2 pos)
    {
        foreach (Node node in m_nodes.Values)
        {
            if ((node.position - pos).magnitude <= EPS)
                return node;
        }
        foreach (Path path in m_paths)
        {
            if (_distanceToSegment(pos, path.nodeA.position, path.nodeB.position) <= EPS)
                return _splitPath(path, pos);
        }
        return _addNode(pos);
    }

    /// <summary>
    /// The remove event fires before the new node's event and the two new paths' events. The
    /// removed path still holds its end nodes, which is why they can be read afterwards.
    /// </summary>
    Node _splitPath(Path path, Vector2 pos)
    {
        _removePath(path);
        Node node = _addNode(pos);
        _addPath(path.nodeA, node);
        _addPath(node, path.nodeB);
        return node;
    }

    Node _addNode(Vector2 pos)
    {
        Node node = new Node();
        node.id = m_nextId++;
        node.position = pos;
        m_nodes[node.id] = node;
        if (_onAddNodeEvent != null)
            _onAddNodeEvent(node);
        return node;
    }

    void _addPath(Node a, Node b)
    {
        Path path = new Path();
        path.nodeA = a;
        path.nodeB = b;
        path.length = (b.position - a.position).magnitude;
        a.paths.Add(path);
        b.paths.Add(path);
        m_paths.Add(path);
        if (_onAddPathEvent != null)
            _onAddPathEvent(path);
    }

    void _removePath(Path path)
    {
        path.nodeA.paths.Remove(path);
        path.nodeB.paths.Remove(path);
        m_paths.Remove(path);
        if (_onRemovePathEvent != null)
            _onRemovePathEvent(path);
    }

    /// <summary>
    /// t places the projection of p on ab and is clamped to 0..1, so past either end the end point
    /// is nearest. For a=(0,0), b=(10,0), p=(12,3), t=1.2 clamps to 1, giving a distance of about
    /// 3.61. A zero-length segment measures the distance to a.
    /// </summary>
    static float _distanceToSegment(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float len2 = ab.x * ab.x + ab.y * ab.y;
        float t = len2 == 0 ? 0 : Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / len2);
        return (a + ab * t - p).magnitude;
    }
}
