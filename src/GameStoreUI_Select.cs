/*
 * A paged item picker over a GoodsPack. open stores a list of filter entries and a shared result
 * holder, and resetUI keeps the pack items that match an entry and are not already claimed.
 * resetUI splits the kept items into pages through the base class. Redraws are deferred: resetUI
 * and the page buttons only set a flag, which _update clears and acts on in the next frame.
 * Picking an item claims it in the selected list in place of the result's previous item, writes it
 * into the SelectResult, fires its callback and closes the panel. bindPack must run before open,
 * because resetUI reads the bound pack's items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameStoreUI_Select : GameStoreUIBase
{
    /// <summary>
    /// One filter entry for the picker. An item matches when its id and complete flag are equal to
    /// the entry's, and its state name is equal too unless itemState is string.Empty, which accepts
    /// any state.
    /// </summary>
    public class SelectItemInfo
    {
        public string itemId;
        public string itemState;
        public bool complete = true;
        public SelectItemInfo(string id, string state, bool complete = true)
        {
            this.itemId = id;
            this.itemState = state;
            this.complete = complete;
        }

        /// <summary>
        /// Looks the name up through ItemFactory on every read; nothing is cached.
        /// </summary>
        public string itemName { get { return ItemFactory.instance.getItemData(itemId).name; } }
    }

    /// <summary>
    /// Holder shared with the caller. On confirm, item is replaced with the pick and then
    /// onSavedDelegate is invoked, so the delegate must be set before any pick is confirmed.
    /// </summary>
    public class SelectResult
    {
        public delegate void onSaved();

        public ItemGoods item;
        public onSaved onSavedDelegate;
    }

    public GameObject objBtnItem;

    public Button uiBtnOk;
    public Button uiBtnTurnPageLeft;
    public Button uiBtnTurnPageRight;

    public Text uiTextStoreName;
    public Text uiTextPageNum;

    public UI_AdaptiveTextBox uiTextBoxTips;
    public GridLayoutGroup uiGridItem;
    public RectTransform uiGroupTips;

    SelectResult m_selectResult;


    int m_currentPageNum;
    ItemGoods m_currentItem;

    /// <summary>
    /// Pages of filtered items, rebuilt by resetUI; each inner list is one page of the grid.
    /// </summary>
    List<List<ItemGoods>> m_itemList = new List<List<ItemGoods>>();
    GoodsPack m_goodsPack;

    /// <summary>
    /// Dirty flag consumed by _update so that several changes in one frame cause a single redraw.
    /// </summary>
    bool m_needUpdatePackUI = false;

    List<SelectItemInfo> m_restrictItemInfoList = new List<SelectItemInfo>();
    /// <summary>
    /// Pack items already taken by some selection. getItem and the filtered branch of resetUI skip
    /// them, so one pack entry is not handed out twice.
    /// </summary>
    List<ItemGoods> m_selectedItemList = new List<ItemGoods>();

    protected override void _onAwake()
    {
        EventTriggerListener.Get(uiBtnOk.gameObject).onClick += delegate
        {
            _onOkBtnClicked();
        };

        EventTriggerListener.Get(uiBtnTurnPageLeft.gameObject).onClick += delegate
        {
            _onTurnPageLeftBtnClicked();
        };

        EventTriggerListener.Get(uiBtnTurnPageRight.gameObject).onClick += delegate
        {
            _onTurnPageRightBtnClicked();
        };
    }


    #region handle pack

    void _onItemAdded(ItemGoods ig, double count = 0)
    {
        resetUI();
    }

    /// <summary>
    /// Drops the current item and hides its tips when that item leaves the pack, so a later confirm
    /// does not return a removed item.
    /// </summary>
    void _onItemRemoved(ItemGoods ig, double count = 0)
    {
        if (m_currentItem == ig)
        {
            m_currentItem = null;
            uiGroupTips.gameObject.SetActive(false);
        }

        resetUI();
    }
    public void resetSelectedFlags()
    {
        m_selectedItemList.Clear();
    }

    /// <summary>
    /// Unsubscribes from the previous pack first, so its events stop rebuilding this panel.
    /// Rebinding the same pack does not stack duplicate handlers.
    /// </summary>
    public void bindPack(GoodsPack goodsPack)
    {
        if (null != m_goodsPack)
        {
            m_goodsPack.onAddItemEvent -= _onItemAdded;
            m_goodsPack.onRemoveItemEvent -= _onItemRemoved;
        }

        m_goodsPack = goodsPack;

        uiTextStoreName.text = goodsPack.packName;
        m_goodsPack.onAddItemEvent += _onItemAdded;
        m_goodsPack.onRemoveItemEvent += _onItemRemoved;

    }

    /// <summary>
    /// Returns the first unclaimed pack item matching the entry and claims it at once, or null if
    /// none match. For example, two matching swords give the first one on the first call, the
    /// second on the next call, and null on the third.
    /// </summary>
    public ItemGoods getItem(SelectItemInfo it)
    {
        foreach (ItemGoods good in m_goodsPack.itemList)
        {
            if (!m_selectedItemList.Contains(good))
            {
                if (good.itemId == it.itemId && good.complete == it.complete)
                {
                    if( it.itemState == string.Empty || good.stateIndexName == it.itemState)
                    {
                        m_selectedItemList.Add(good);
                        return good;
                    }
                }
            }
        }
        return null;
    }
    public void resetUI()
    {
        List<ItemGoods> itemList = new List<ItemGoods>();
        // With no filter, the whole pack is shown, including items already claimed.
        if(null == m_restrictItemInfoList || m_restrictItemInfoList.Count == 0 )
        {
            itemList.AddRange(m_goodsPack.itemList);
        }
        else
        {
            foreach(ItemGoods good in m_goodsPack.itemList)
            {
                foreach (SelectItemInfo info in m_restrictItemInfoList)
                {
                    if (!m_selectedItemList.Contains(good))
                    {
                        if (good.itemId == info.itemId && good.complete == info.complete)
                        {
                            if(info.itemState == string.Empty || good.stateIndexName == info.itemState)
                            {
                                itemList.Add(good);
                                // Stops at the first matching entry so a good is listed once even
                                // when several entries match it.
                                break;
                            }
                        }
                    }
                }
            }
        }
        _buildItemList<ItemGoods>(itemList, ref m_itemList);

        uiGroupTips.gameObject.SetActive(false);

        // Clamps the page after items vanish: with 2 pages left and page index 2, the index
        // becomes 1. An empty list keeps the old index.
        if (m_itemList.Count > 0 && m_currentPageNum >= m_itemList.Count)
        {
            m_currentPageNum = m_itemList.Count - 1;
        }

        m_needUpdatePackUI = true;
    }

    public void open(List<SelectItemInfo> itemInfoList, SelectResult result)
    {
        m_selectResult = result;
        m_restrictItemInfoList = itemInfoList;
        gameObject.SetActive(true);
        resetUI();
    }

    public void close()
    {
        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }



    public void clear()
    {
        m_needUpdatePackUI = false;
        m_currentPageNum = 0;
        m_currentItem = null;
        m_itemList.Clear();
    }
    protected override void _update()
    {
        if (m_needUpdatePackUI)
        {
            m_needUpdatePackUI = false;
            _updateUI(m_currentPageNum);
        }
    }

    void _updateUI(int pageNum)
    {
        _clearChildren(uiGridItem.gameObject);
        if (m_itemList.Count > pageNum)
        {
            _updatePageUI(pageNum, m_itemList[pageNum].Count, objBtnItem, uiGridItem.gameObject, _onPageUIUpdate);
        }
        _updatePageNumUI(pageNum, m_itemList.Count, uiTextPageNum, uiBtnTurnPageLeft.gameObject, uiBtnTurnPageRight.gameObject);
    }

    /// <summary>
    /// Binds each grid button to the item at its own page and slot, captured in a local for the
    /// click handler.
    /// </summary>
    void _onPageUIUpdate(int pageNum, int itemIdx, GameObject uiItem)
    {
        ItemGoods ig = m_itemList[pageNum][itemIdx];
        EventTriggerListener.Get(uiItem).onClick += delegate
        {
            _onItemBtnClicked(ig);
        };

    }


    void _onItemBtnClicked(ItemGoods item)
    {
        m_currentItem = item;
        _onOkBtnClicked();
    }


    void _onOkBtnClicked()
    {
        // Releases the item this result held before, then claims the new pick, so re-picking for
        // the same slot frees the old item for other slots.
        if(null != m_selectResult.item)
        {
            m_selectedItemList.Remove(m_selectResult.item);
        }
        m_selectedItemList.Add(m_currentItem);

        m_selectResult.item = m_currentItem;
        m_selectResult.onSavedDelegate();
        close();
    }

    public void _onTurnPageLeftBtnClicked()
    {
        // Only changes the index; the grid is redrawn on the next _update.
        m_currentPageNum--;
        m_needUpdatePackUI = true;

        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    public void _onTurnPageRightBtnClicked()
    {
        m_currentPageNum++;
        m_needUpdatePackUI = true;

        m_currentItem = null;
        uiGroupTips.gameObject.SetActive(false);
    }

    #endregion


    #region overwrite

    public override void onCloseBtnClicked()
    {
        close();
    }

    #endregion
}
