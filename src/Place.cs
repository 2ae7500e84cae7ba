/*
 * A placement spot part that holds at most one Goods. place accepts an item only when its classID
 * appears in placeTypeList, and the accepted item is then read back through currentGoods, while
 * tempData exchanges the serializable Info with callers.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;

/// <summary>
/// 场所台
/// </summary>
public class Place : Part
{
    public Vector2 placeOffset = Vector2.zero;
    public int defaultGoodsId = 0;
    public List<int> placeTypeList = new List<int>();
    private Goods m_currentGoods = null;

    [Serializable]
    public class Info
    {
        public string goodsObjName;
    }

    public Goods currentGoods
    {
        get
        {
            return m_currentGoods;
        }
    }

    public Info info;

    public Place()
    {
        m_type = Part.Type.PLACE;
        // Every Place reports part type PLACE and part id 4000 from construction.
        partId = 4000;
    }

    public override object tempData
    {
        get
        {
            return info;
        }
        set
        {
            // A value that is not an Info leaves info null through the as cast.
            info = value as Info;
        }
    }

    void Awake()
    {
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
    /// 放置物品
    /// </summary>
    public bool place(Goods goods)
    {
        // A null item, or one whose classID is not listed, is refused and the current goods stay
        // as they were; an accepted item replaces whatever was held before.
        if (goods == null || placeTypeList.Contains(goods.classID) == false)
        {
            return false;
        }
        m_currentGoods = goods;
        return true;
    }

    protected override void _onLoad(BinaryReader reader)
    {
        
    }

    protected override void _onSave(BinaryWriter writer)
    {
        
    }
}
