/*
 * Displays the items of a GoodsPack as GameUI_InteractItemOption rows under uiItemGroup and sorts
 * them into class tabs through GameUI_TabGroup. init subscribes to the pack's add, remove and
 * clear events and queues one creation per item, which Update then builds one per frame. Clicking
 * a row selects it, opens GameUI_ItemActionFrame for its item and raises onItemSelectEvent. The
 * subscriber to onSetItemSubBtnEvent configures each row's sub button. clear or destroy must run
 * before the pack is dropped so its events stop calling into this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class GameUI_ItemStore : MonoBehaviour
{
	/*** field ***/
	// outer link
	public bool foldLock;
	public bool isLeft;
	public bool actLock;
	public bool storeLock;

	public GameUI_InteractItemOption objItem;
	public RectTransform uiItemGroup;
	public Scrollbar uiScrollbarItemGroup;
	public GameUI_TabGroup uiItemClassTabGroup;
	
	// inner link
	private Dictionary<ItemGoods, GameUI_InteractItemOption> m_itemDict = new Dictionary<ItemGoods, GameUI_InteractItemOption>();
	/// <summary>
	/// Keyed by item so _onRemoveItem can cancel a creation that has not run yet.
	/// </summary>
	private Dictionary<ItemGoods, System.Action> m_createDelDict = new Dictionary<ItemGoods, System.Action>();	// 因为每帧只能添加一个，所以这里要记录需要添加的项
	private GameUI_InteractItemOption m_curItem;

	public GameUI_InteractItemOption curSelectItem
	{
		get
		{
			return m_curItem;
		}
	}

	private GoodsPack m_goodsPack;
	private Animator m_anim;

	private bool m_needUpdateItemInfo;

	/// <summary>
	/// While this is 0, Update builds one queued row; init sets it to 1 so the first Update only
	/// counts it down.
	/// </summary>
	private int m_createDelay = 0;


	/*** event ***/
	public delegate void onItemSelectDel(GameUI_InteractItemOption itemOpt);
	public event onItemSelectDel onItemSelectEvent;

	public delegate void onItemSubBtnClickedDel(GameUI_InteractItemOption itemOpt);
	public event onItemSubBtnClickedDel onItemSubBtnClickedEvent;

	public delegate void onSetItemSubBtnDel(GameUI_InteractItemOption itemOpt);
	public event onSetItemSubBtnDel onSetItemSubBtnEvent;


	/*** function ***/
	void Awake() {
		m_anim = GetComponent<Animator>();

		uiItemClassTabGroup.onTabSelectEvent += _onItemClassTabSelect;
	}

	void Update()
	{
		// Trace after init queues 3 items: the first Update skips and drops the delay to 0, then
		// each following Update builds one row and sets the delay to 1, which the decrement below
		// returns to 0 in the same call, so one row appears per frame.
		if (m_createDelay == 0 && m_createDelDict.Count > 0)
		{
			var pair = m_createDelDict.First();
			pair.Value();
			m_createDelDict.Remove(pair.Key);
			m_createDelay = 1;
		}

		if (m_createDelay > 0)
		{
			--m_createDelay;
		}
	}

	void OnGUI() {
		// OnGUI can run several times per frame, and the flag makes each updateAllItemInfo request
		// refresh the rows only once.
		if (m_needUpdateItemInfo) {
			m_needUpdateItemInfo = false;
			_updateAllItemInfo();
		}
	}

	public void init(GoodsPack pack)
	{
		// Re-initialising first unhooks the old pack's events and removes its rows, so two packs
		// never feed the same list.
		if (m_goodsPack != null) {
			clear();
		}

		m_goodsPack = pack;

		m_goodsPack.onAddItemEvent += _onAddItem;
		m_goodsPack.onRemoveItemEvent += _onRemoveItem;
		m_goodsPack.onClearEvent += _onClearItems;

		// 创建界面
		m_createDelay = 1;
		// Each item is copied into a local so that every queued lambda builds its own item.
		foreach(var ig in m_goodsPack.itemList)
		{
			ItemGoods ig2 = ig;
			m_createDelDict.Add(ig, () => _createItemOpt(ig2));
		}

		// The tab group scans uiItemGroup now, so it finds no old rows (they were removed
		// immediately in clearItems); rows built later register through _createItemOpt.
		uiItemClassTabGroup.init(uiItemGroup);
	}

	public void restoration()
	{
		// clear btns
		GameUI_ItemActionFrame.instance.clearMainBtnGroup();

		// Passing null deselects the current row without selecting another.
		_onItemClicked(null);
	}

	public void clear() {
		if (m_goodsPack != null) {
			m_goodsPack.onAddItemEvent -= _onAddItem;
			m_goodsPack.onRemoveItemEvent -= _onRemoveItem;
			m_goodsPack.onClearEvent -= _onClearItems;
		}
		m_goodsPack = null;
		clearItems();
	}

	public void clearItems() {
		m_curItem = null;
		// Dropping queued creations keeps Update from building rows for a pack that is gone.
		m_createDelDict.Clear();
		uiItemClassTabGroup.clear();

		foreach(GameUI_InteractItemOption opt in m_itemDict.Values) {
			// DestroyImmediate removes the rows at once, so a GetComponentsInChildren scan in the
			// same frame, such as the tab group's init, no longer sees them.
			DestroyImmediate(opt.gameObject);
		}
		m_itemDict.Clear();
	}

	public void open() {
		gameObject.SetActive(true);
		// This also clears the current selection, because updateItemsSubBtn deselects first.
		updateItemsSubBtn();
		uiItemClassTabGroup.reset();
		updateAllItemInfo();
	}

	public void close() {
		_onItemClicked(null);
		GameUI_ItemActionFrame.instance.close();
		gameObject.SetActive(false);
	}

	private void _onClearItems() {
		clearItems();
	}

	private void _onAddItem(ItemGoods ig, double count) {
		// A reported count of 0 builds the row at once instead of queuing it; the outer onAddItem
		// call is then ignored, because _createItemOpt has already registered the row with the tab
		// group.
		if (count == 0) {
			uiItemClassTabGroup.onAddItem(_createItemOpt(ig));
		}

		// If the pack does not list the item after the event, its row is removed again.
		if (!m_goodsPack.itemList.Contains(ig)) {
			_onRemoveItem(ig, 0);
		}
	}

	private void _onRemoveItem(ItemGoods ig, double count) {
		// The action frame shows the selected item, so it is closed when that item goes.
		if (m_curItem != null && ig == m_curItem.item) {
			GameUI_ItemActionFrame.instance.close();
		}

		// Cancels a queued creation so no row appears later for an item that is gone.
		if (m_createDelDict.ContainsKey(ig))
		{
			m_createDelDict.Remove(ig);
		}

		if (m_itemDict.ContainsKey(ig)) {
			GameUI_InteractItemOption opt = m_itemDict[ig];
			uiItemClassTabGroup.onRemoveItem(opt);

			// Unity reports a destroyed object as null, so this skips rows already destroyed
			// elsewhere.
			if (m_itemDict[ig] != null) {
				Destroy(m_itemDict[ig].gameObject);
			}
			m_itemDict.Remove(ig);
		}
	}

	public void updateItemsSubBtn()
	{
		_onItemClicked(null);

		if (onSetItemSubBtnEvent != null)
		{
			foreach(var v in m_itemDict.Values)
			{
				onSetItemSubBtnEvent(v);
			}
		}
	}

	private void _updateAllItemInfo()
	{
		foreach (var itemOpt in m_itemDict.Values) {
			itemOpt.updateUI();
		}
	}

	public void updateAllItemInfo() {
		m_needUpdateItemInfo = true;
	}

	public void updateItemInfo(ItemGoods ig)
	{
		if (m_itemDict.ContainsKey(ig)) {
			m_itemDict[ig].updateUI();
		}
	}

	private GameUI_InteractItemOption _createItemOpt(ItemGoods ig) {
		// The row is recorded in m_itemDict before it is set up, so it counts as existing for
		// updateItemInfo and _onRemoveItem from here on.
		GameUI_InteractItemOption opt = Instantiate(objItem);
		m_itemDict.Add(ig, opt);

		// Rows get the opposite of isLeft.
		opt.set(ig, !isLeft);
		opt.transform.SetParent(uiItemGroup, false);

		opt.onClickedEvent += _onItemClicked;
		opt.onSubBtnClickedEvent += _onItemSubBtnClicked;

		if (onSetItemSubBtnEvent != null)
		{
			onSetItemSubBtnEvent(opt);
		}

		uiItemClassTabGroup.onAddItem(opt);

		return opt;
	}

	private void _onItemClicked(GameUI_InteractItemOption itemOpt) {
		// 去掉重复点击
		if (m_curItem == itemOpt) {
			return;
		}

		if (m_curItem != null) {
			m_curItem.deselect();
		}

		if (itemOpt != null) {
			m_curItem = itemOpt;
			m_curItem.select();
			_onItemSelect(m_curItem);
		} else {
			m_curItem = null;
		}
	}

	private void _onItemSelect(GameUI_InteractItemOption itemOpt) {
		// The frame is cleared before it opens for the new item, and it receives the inverse of
		// actLock.
		GameUI_ItemActionFrame.instance.clear();
		// lock操作后在这边修改
		GameUI_ItemActionFrame.instance.open(itemOpt.item, !actLock);

		if (onItemSelectEvent != null) {
			onItemSelectEvent(itemOpt);
		}
	}

	private void _onItemSubBtnClicked(GameUI_InteractItemOption itemOpt)
	{
		if (onItemSubBtnClickedEvent != null) {
			onItemSubBtnClickedEvent(itemOpt);
		}
	}

	protected void _onItemClassTabSelect(GameUI_TabOption tab)
	{
		// GetComponentsInChildren skips inactive objects, and the tab group hides filtered rows
		// before raising its event, so only rows visible in the new tab are reset.
		GameUI_InteractItemOption[] objs = uiItemGroup.GetComponentsInChildren<GameUI_InteractItemOption>();
		foreach(GameUI_InteractItemOption opt in objs)
		{
			if (opt != m_curItem)
			{
				opt.resetAnim();
			}
		}

		// Under the 全部 tab the selection is kept; under any other tab it is dropped when the
		// selected row's classTag does not match.
		if (m_curItem != null && tab.tabName != "全部" && m_curItem.classTag != tab.tabName)
		{
			_onItemClicked(null);
			GameUI_ItemActionFrame.instance.close();
		}
	}

	public void destroy() {
		// Unhooks the pack so its events no longer reach this destroyed object.
		if (m_goodsPack != null) {
			m_goodsPack.onAddItemEvent -= _onAddItem;
			m_goodsPack.onRemoveItemEvent -= _onRemoveItem;
			m_goodsPack.onClearEvent -= _onClearItems;
			m_goodsPack = null;
		}

		Destroy(this.gameObject);
	}
}
