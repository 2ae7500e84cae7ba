/*
 * A scene part with two endpoint transforms whose world positions are exposed as 2D top and bottom
 * points. Awake hides both endpoints through _onInit. Loading and saving read and write nothing
 * beyond the base part.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// 简化：楼梯分为两种　上下，上下有明确区分，必须设置对具体哪边是上哪边是下
/// </summary>
[AddComponentMenu("场景/楼梯")]
public class Stair : Part
{
    public bool reversed;
    public Transform m_topTrans;
    public Transform m_buttomTrans;

    public Stair()
    {
        // The constructor fixes the part type and id for every stair.
        m_type = Type.STAIR;
        partId = 2000;
    }

    // Use this for initialization
    void Awake()
    {
        _onInit();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Converting to Vector2 drops the endpoints' z coordinate.
    /// </summary>
    public Vector2 top { get { return m_topTrans.position; } }
    public Vector2 buttom { get { return m_buttomTrans.position; } }

    public void setEndpointActive(bool isActive)
    {
        // Both endpoint objects are shown or hidden together.
        m_topTrans.gameObject.SetActive(isActive);
        m_buttomTrans.gameObject.SetActive(isActive);
    }

    protected override void _onInit()
	{
        setEndpointActive(false);
	}


    protected override void _onLoad(BinaryReader reader)
    {
    }

    protected override void _onSave(BinaryWriter writer)
    {
    }
}
