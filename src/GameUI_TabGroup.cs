/*
 * Builds class tabs for the items of a list, shows only the items whose classTag matches the
 * chosen tab, and raises onTabSelectEvent. It keeps a flat list of items, a list per classTag and
 * one tab button per classTag, plus a 全部 tab that shows every item. A tab is created when the
 * first item of its class arrives and destroyed when the last one leaves. The 全部 tab is created
 * before any other tab and removed only when no items remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUI_TabGroup : MonoBehaviour
{
	/*** field ***/
	private RectTransform m_uiItemGroup;
	private List<GameUI.ITabGroupItem> m_itemList = new List<GameUI.ITabGroupItem>();
	private Dictionary<string, List<GameUI.ITabGroupItem>> m_itemDict = new Dictionary<string, List<GameUI.ITabGroupItem>>();

	/// <summary>
	/// Maps each tab name to its button; this includes 全部.
	/// </summary>
	private Dictionary<string, GameUI_TabOption> m_tabDict = new Dictionary<string, GameUI_TabOption>();
	private GameUI_TabOption m_curSelectTab;
	private Animator m_anim;

	// link
	public GameUI_TabOption objTabOpt;
	public RectTransform uiTabBtnGroup;

	public bool isLeft;


	/*** event ***/
	public delegate void onTabSelectDel(GameUI_TabOption tab);
	public event onTabSelectDel onTabSelectEvent;


	/*** function ***/
	void Awake()
	{
		m_anim = GetComponent<Animator>();
	}

	public void reset()
	{
		if (m_tabDict.Count > 0) {
			// This selects the 全部 tab whenever any tab exists, which holds because 全部 is created
			// first and removed last.
			onTabClicked(m_tabDict["全部"]);
		}
	}

	public void init(RectTransform itemGroup)
	{
		m_uiItemGroup = itemGroup;
		// clear runs first so a second init does not add to old tabs and lists.
		clear();

		// create
		bool allTabCreated = true;
		GameUI.ITabGroupItem[] lis = itemGroup.GetComponentsInChildren<GameUI.ITabGroupItem>();
		foreach(GameUI.ITabGroupItem tgi in lis)
		{
			// 全部 is created once, before the first item, and only if the group has any items.
			if (allTabCreated)
			{
				allTabCreated = false;
				_createTab("全部");
			}
			
			m_itemList.Add(tgi);
			
			if (!m_tabDict.ContainsKey(tgi.classTag))
			{
				m_itemDict[tgi.classTag] = new List<GameUI.ITabGroupItem>();
				_createTab(tgi.classTag);
			}
			m_itemDict[tgi.classTag].Add(tgi);
		}
	}
	
	public void clear()
	{
		m_curSelectTab = null;

		// Destroys every tab button found under uiTabBtnGroup and forgets the current tab, so a
		// later click never deselects a destroyed button.
		GameUI_TabOption[] lis2 = uiTabBtnGroup.GetComponentsInChildren<GameUI_TabOption>();
		foreach(GameUI_TabOption i in lis2)
		{
			Destroy(i.gameObject);
		}
		
		m_itemList.Clear();
		m_itemDict.Clear();
		m_tabDict.Clear();
	}
	
	public void playOpen()
	{
		m_anim.Play("TabGroup_Open");
	}

	public void onAddItem(GameUI.ITabGroupItem item)
	{
		// Duplicate adds are ignored, so callers may register the same item more than once.
		if (m_itemList.Contains(item))
		{
			return;
		}

		// An empty list means no 全部 tab exists yet, because onRemoveItem removes it when the last
		// item leaves.
		if (m_itemList.Count == 0) {
			_createTab("全部");
		}

		m_itemList.Add(item);
		
		if (!m_tabDict.ContainsKey(item.classTag))
		{
			_createTab(item.classTag);
			m_itemDict[item.classTag] = new List<GameUI.ITabGroupItem>(new GameUI.ITabGroupItem[1]{item});
		}
		else if (m_itemDict.ContainsKey(item.classTag))
		{
			m_itemDict[item.classTag].Add(item);
		}
	}

	public void onRemoveItem(GameUI.ITabGroupItem item)
	{
		if (m_tabDict.ContainsKey(item.classTag))
		{
			m_itemList.Remove(item);
			m_itemDict[item.classTag].Remove(item);
			// When a class loses its last item, its list and tab button are removed.
			if (m_itemDict[item.classTag].Count == 0) // 删除分类
			{
				m_itemDict.Remove(item.classTag);
				if (m_tabDict[item.classTag] != null) {
					Destroy(m_tabDict[item.classTag].gameObject);
				}
				m_tabDict.Remove(item.classTag);
			}
		}
		
		// The 全部 tab goes only after the last item of any class is removed.
		if (m_itemList.Count == 0 && m_tabDict.ContainsKey("全部")) // 删除分类
		{
			if (m_tabDict["全部"] != null) {
				Destroy(m_tabDict["全部"].gameObject);
			}
			m_tabDict.Remove("全部");
		}
	}

	
	public void onTabClicked(GameUI_TabOption tab)
	{
		// 去掉重复点击
		if (m_curSelectTab == tab)
		{
			return;
		}

		if (m_curSelectTab != null)
		{
			m_curSelectTab.deselect();
		}
		
		if (tab != null)
		{
			m_curSelectTab = tab;
			m_curSelectTab.select();

			// Filtering runs before the event, so subscribers already see only the rows of the new
			// tab.
			_onSelectTab(tab.tabName);
			
			if (onTabSelectEvent != null)
			{
				onTabSelectEvent(tab);
			}
		}
	}
	
	private void _createTab(string name)
	{
		GameUI_TabOption opt = Instantiate(objTabOpt);
		opt.set(name, isLeft);
		opt.transform.SetParent(uiTabBtnGroup, false);
		
		// Dictionary.Add throws on a duplicate name, so every caller first checks m_tabDict or
		// starts from empty dictionaries.
		m_tabDict.Add(name, opt);
		
		opt.onClickedEvent += onTabClicked;
	}

	// 过滤
	private void _onSelectTab(string tabName)
	{
		// 全部 shows every item; any other name shows only the items whose classTag equals it and
		// hides the rest.
		if (tabName == "全部")
		{
			foreach(GameUI.ITabGroupItem v in m_itemList)
			{
				if (v.rectTransform != null && v.rectTransform.gameObject != null)
				{
					v.rectTransform.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			foreach(GameUI.ITabGroupItem v in m_itemList)
			{
				if (v.rectTransform != null && v.rectTransform.gameObject != null)
				{
					v.rectTransform.gameObject.SetActive(v.classTag == tabName);
				}
			}
		}
	}
}
