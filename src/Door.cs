/*
 * Door part that blocks or frees the two map nodes beside it according to its closed flag. It
 * opens only for a matching key number and stores the flag in its save record's tag. Awake
 * measures the collider to fill width and posOffset.
 */
using UnityEngine;

[AddComponentMenu("场景/门")]
public class Door : Part
{
    // 门可以被打开的钥匙编号
    public int keyId;

    // 门的宽度
    public float width = 0;

    // 左操作节点
    public Map.Node leftNode = null;

    // 右操作节点
    public Map.Node rightNode = null;

    // 型心坐标(基于世界)
    public Vector2 posOffset;

    // 是否是关闭的
    public bool isClosed = true;

    /// <summary>
    /// Marks the component as a door part with part number 3000 when it is constructed.
    /// </summary>
    public Door()
    {
        m_type = Type.DOOR;
        partId = 3000;
    }

    void Awake()
    {
        _onInit();
    }

    void Start()
    {
    }

    /// <summary>
    /// Copies the flag into both nodes every frame, so a node assigned later, or a change made by
    /// open or close, takes effect by the next frame.
    /// </summary>
    void Update()
    {
        if (leftNode != null)
        {
            leftNode.obstructed = isClosed;
        }
        if (rightNode != null)
        {
            rightNode.obstructed = isClosed;
        }
    }

    protected override void _onInit()
    {
        BoxCollider2D boxCollider2D = GetComponent<BoxCollider2D>();
        posOffset.x = 0;
        // Half the collider's world-space height, since the local size is multiplied by the lossy
        // y scale.
        posOffset.y = boxCollider2D.size.y * transform.lossyScale.y * 0.5f;
        // The width is scaled by the x scale, giving the collider width in world units.
        width = boxCollider2D.size.x * transform.lossyScale.x;
    }

    public void close()
    {
        isClosed = true;
    }

    /// <summary>
    /// Returns false and leaves the door as it is when the key number differs.
    /// </summary>
    public bool open(int keyId)
    {
        if (keyId == this.keyId)
        {
            isClosed = false;
            return true;
        }
        return false;
    }

    protected override void _onLoad(BaseData bd)
    {
        string tmpstr = string.Empty;
        // Reads the text between the first and last '(' of a tag such as "(True(": fs = 1 and ls =
        // 5, giving "True". With fewer than two '(' the test fails and isClosed keeps its value.
        int fs = bd.tag.IndexOf('(') + 1;
        int ls = bd.tag.LastIndexOf('(');
        if (fs > -1 && ls > fs)
        {
            tmpstr = bd.tag.Substring(fs, ls - fs);
            isClosed = bool.Parse(tmpstr);
        }
    }

    protected override void _onSave(ref BaseData bd)
    {
        // Writes the tag as "(" + flag + "(", for example "(False(", which is the form _onLoad
        // parses.
        bd.tag = "(";
        bd.tag += isClosed;
        bd.tag += "(";
    }
}
