/*
 * Gives goods objects extra behaviour. init finds the Goods component on the same object, hooks
 * protected virtual handlers onto its events and then calls _onInit, so a subclass overrides only
 * the hooks it needs. Shared helpers register action parts on the goods, move a user into its
 * special place, and build candidate item lists from the item tables. The default _onLeave is the
 * only hook with a body; every other hook does nothing until overridden.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 用于让物件带有特殊功能的控制器模板脚本
/// </summary>
public class GoodsExt_Base : MonoBehaviour
{
    /// <summary>
    /// Action ids shared by the subclasses. _addAction stores them as text in action parts, and the
    /// act handlers compare them with act.data.ActionId.
    /// </summary>
    public class SpecialActId
    {
        public const int Tidy = 1;
        public const int Buy = 2;
        public const int BuyAndSell = 3;
        public const int Manage = 4;
        public const int Trash = 5;
        public const int SeekTrash = 6;
        public const int Sell = 7;
    }

    protected Goods m_goods;

    /// <summary>
    /// Must run before any hook can fire. If the object has no Goods component, nothing is
    /// subscribed, _onInit is not called and m_goods stays null. Calling it twice would subscribe
    /// every handler twice.
    /// </summary>
    public void init()
    {
        //--获取物件组件
        m_goods = GetComponent<Goods>();
        if (m_goods != null)
        {
            m_goods.onEnterEvent += _onEnter;
            m_goods.onLeaveEvent += _onLeave;
            m_goods.onActStartEvent += _onActStart;
            m_goods.onActDoingEvent += _onActDoing;
            m_goods.onActEndedEvent += _onActEnded;
            m_goods.onGameTimeUpdateEvent += _onGameTimeUpdate;
            m_goods.onMinuteChangedEvent += _onMinuteChanged;
            m_goods.onHourChangedEvent += _onHourChanged;
            m_goods.onAddItemEvent += _onAddItem;
            m_goods.onRemoveItemEvent += _onRemoveItem;
            m_goods.onSaveEvent += _onSave;
            m_goods.onLoadEvent += _onLoad;
            _onInit();
        }
    }

    /// <summary>
    /// Sets the user's sorting layer for this goods, then only a Player plays the special place's
    /// process animation at its process position. When the goods is mirrored by a negative x scale,
    /// the configured facing is inverted: useFacingRight true with scale.x -1 plays facing left.
    /// </summary>
    protected void _moveToSpecialPlace(Character user)
    {
        m_goods.setCharacterSortingLayer(user, false);
        if (user is Player)
        {
            user.playAnim(m_goods.speciaPlace.userPlace.processAnim,
                m_goods.speciaPlace.userPlace.processPos,
                (transform.localScale.x < 0)
                    ? !m_goods.speciaPlace.useFacingRight
                    : m_goods.speciaPlace.useFacingRight);
        }
    }

    /// <summary>
    /// Appends an action part whose id is the numeric action id as text and whose condition is
    /// cond. The remaining fields are passed as empty strings, false or zero.
    /// </summary>
    protected void _addAction(int id, int cond = 0)
    {
        m_goods.actPartList.Add(new Goods.ActPart(id.ToString(), cond, false, string.Empty, string.Empty, string.Empty,
            0));
    }

    /// <summary>
    /// With no class filter, returns every item in ItemFactory's dictionary marked canRandomSell.
    /// With a filter, returns the items whose classId is in the list, whether or not they are
    /// marked. The result is empty when nothing matches.
    /// </summary>
    protected List<ItemGoods.ItemLevelData> getTblItemsWithClass(List<int> classIdList = null)
    {
        var itemDatas = ItemFactory.instance.itemDict.Values;
        var tbl_items = new List<ItemGoods.ItemLevelData>();

        if (classIdList == null || classIdList.Count == 0)
        {
            foreach (var itemData in itemDatas)
            {
                if (itemData.canRandomSell)
                {
                    tbl_items.Add(new ItemGoods.ItemLevelData(itemData));
                }
            }

            return tbl_items;
        }

        foreach (var itemData in itemDatas)
        {
            if (classIdList.Contains(itemData.classId))
            {
                tbl_items.Add(new ItemGoods.ItemLevelData(itemData));
            }
        }

        return tbl_items;
    }

    /// <summary>
    /// Uses the same empty-list fallback as getTblItemsWithClass, but draws from
    /// GameWorldManager.allItems. With entries, each one is built into level data, and entries for
    /// which build returns null are dropped, so the result can be shorter than idList.
    /// </summary>
    protected List<ItemGoods.ItemLevelData> getTblItemsWithInitData(List<Goods.ItemInitData> idList = null)
    {
        var itemDatas = GameWorldManager.instance.allItems;
        var tbl_items = new List<ItemGoods.ItemLevelData>();

        if (idList == null || idList.Count == 0)
        {
            foreach (var itemData in itemDatas)
            {
                if (itemData.canRandomSell)
                {
                    tbl_items.Add(new ItemGoods.ItemLevelData(itemData));
                }
            }

            return tbl_items;
        }

        foreach (var entry in idList)
        {
            var ild = ItemGoods.ItemLevelData.build(entry);
            if (ild != null)
            {
                tbl_items.Add(ild);
            }
        }

        return tbl_items;
    }

    protected virtual void _onInit()
    {
    }

    protected virtual void _onEnter(Character user)
    {
    }

    /// <summary>
    /// Clears the user's current goods, idles them and restores their sorting layer before
    /// releasing whichever place they held.
    /// </summary>
    protected virtual void _onLeave(Character user)
    {
        //--先清楚角色的物件状态
        user.currentEnterGoods = null;
        user.idle();
        m_goods.resetCharacterSortingLayer(user);
        //--检测占位状态
        if (m_goods.speciaPlace.userPlace.user == user)
        {
            m_goods.speciaPlace.userPlace.user = null;
        }
        else
        {
            m_goods.userList.Remove(user);
            m_goods.findPlace(user).user = null;
            m_goods.notifyUserOnPlaceEmpty();
        }
        // Runs last, after the place has been freed.
        user.onLeaveGoods(m_goods);
    }

    protected virtual void _onActStart(Action act, Character user)
    {
    }

    protected virtual void _onActDoing(Action act, Character user)
    {
    }

    protected virtual void _onActEnded(Action act, Character user)
    {
    }

    protected virtual void _onGameTimeUpdate(float gameDeltaTime)
    {
    }

    protected virtual void _onMinuteChanged(int addMinute)
    {
    }

    protected virtual void _onHourChanged(int addHour)
    {
    }

    protected virtual void _onAddItem(ItemGoods item)
    {
    }

    protected virtual void _onRemoveItem(ItemGoods item)
    {
    }

    protected virtual void _onSave(ref Part.BaseData bd)
    {
    }

    protected virtual void _onLoad(Part.BaseData bd)
    {
    }
}
