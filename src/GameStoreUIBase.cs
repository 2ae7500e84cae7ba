/*
 * Base component for store-style panels. Awake wires the close button, and both Awake and Update
 * resize the canvas whenever the system UI zoom rate changes, then hand off to the _onAwake and
 * _update hooks for subclasses. Protected helpers split lists into pages of up to eight, fill and
 * number those pages, and build coloured description lines from an item's action table entries.
 * Closing the panel stops the player's current action and destroys the panel.
 */
using System.Collections.Generic;
using GameLogic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GameStoreUIBase : MonoBehaviour
{
	public delegate void onPageUIUpdate(int pageNum, int itemIdx, GameObject uiItem);

	protected const float maxZoomRate = 1.12f;
	
	/// <summary>
	/// Items per page; the paging helpers below split by it.
	/// </summary>
	private const int onePageItemSpaceNum = 8;
	private CanvasScaler m_canvasScaler;
	public Button uiBtnClose;
	/// <summary>
	/// This starts at 1, so a system zoom of exactly 1 never changes the scaler's own reference
	/// resolution.
	/// </summary>
	private float m_uiZoomRate = 1f;


	private void Awake()
	{
		EventTriggerListener.Get(uiBtnClose.gameObject).onClick += delegate { onCloseBtnClicked(); };
		this.m_canvasScaler = base.GetComponent<CanvasScaler>();
		if (this.m_canvasScaler != null)
		{
			GameWorldManager.SystemConfig system = GameWorldManager.instance.system;
			if (system != null && this.m_uiZoomRate != system.ui_zoomRate)
			{
				this.m_uiZoomRate = system.ui_zoomRate;
				// The zoom divides 1920×1080 and is capped at 1.12: a zoom of 0.8 gives 2400×1350,
				// while 1.5 is treated as 1.12 and gives about 1714×964.
				this.m_canvasScaler.referenceResolution = new Vector2(1920f, 1080f) / ((this.m_uiZoomRate >= maxZoomRate) ? maxZoomRate : this.m_uiZoomRate);
			}
		}
		this._onAwake();
	}

	protected virtual void _onAwake()
	{
	}

	private void Update()
	{
		if (this.m_canvasScaler != null)
		{
			GameWorldManager.SystemConfig system = GameWorldManager.instance.system;
			// This path reads system without a null check, so it must exist whenever a scaler is
			// present.
			if (this.m_uiZoomRate != system.ui_zoomRate)
			{
				this.m_uiZoomRate = system.ui_zoomRate;
				this.m_canvasScaler.referenceResolution = new Vector2(1920f, 1080f) / ((this.m_uiZoomRate >= maxZoomRate) ? maxZoomRate : this.m_uiZoomRate);
			}
		}
		this._update();
	}

	protected virtual void _update()
	{
	}

	protected void _clearChildren(GameObject parent)
	{
		foreach (Transform transform in parent.transform)
		{
			if (transform != parent.transform)
			{
				// Destroy is deferred to the end of the frame, so the children still exist until
				// then.
				Destroy(transform.gameObject);
			}
		}
	}

	protected void _buildSpaceList(int count, ref List<int> result)
	{
		result.Clear();
		// For example, 19 items give [8, 8, 3], 16 give [8, 8], and 0 give an empty list.
		int fullPages = count / onePageItemSpaceNum;
		int remainder = count % onePageItemSpaceNum;
		for (int i = 0; i < fullPages; i++)
		{
			result.Add(onePageItemSpaceNum);
		}
		if (remainder > 0)
		{
			result.Add(remainder);
		}
	}

	protected void _buildItemList<T>(List<T> source, ref List<List<T>> result)
	{
		result.Clear();
		int fullPages = source.Count / onePageItemSpaceNum;
		int remainder = source.Count % onePageItemSpaceNum;
		// next walks the source once across all pages, so page order follows source order.
		int next = 0;
		for (int i = 0; i < fullPages; i++)
		{
			List<T> page = new List<T>();
			for (int k = 0; k < onePageItemSpaceNum; k++)
			{
				page.Add(source[next++]);
			}
			result.Add(page);
		}
		if (remainder > 0)
		{
			List<T> lastPage = new List<T>();
			for (int j = 0; j < remainder; j++)
			{
				lastPage.Add(source[next++]);
			}
			result.Add(lastPage);
		}
	}

	protected List<UITextData> getItemActDesc(ItemGoods.ItemLevelData item)
	{
		List<UITextData> dataList = new List<UITextData>();
		Dictionary<int, TBL_Action> actDict = TableDataManager<TBL_Action>.instance.getTbls(0);
		// The state must be keyed "default". Actions whose parsed id is not in the table are
		// skipped, and a non-numeric id makes int.Parse throw.
		ItemData.ItemState state = item.data.stateDict["default"];
		foreach (ItemData.ActionPart actPart in state.actPartList)
		{
			TBL_Action act_tab;
			if (actDict.TryGetValue(int.Parse(actPart.actionId), out act_tab))
			{
				UITextData data_item = new UITextData();
				data_item.color = Color.blue;
				data_item.fontSize = 28;
				data_item.text = "附加行为:" + act_tab.Name;
				dataList.Add(data_item);
				if (actPart.condSet.condList.Count > 0)
				{
					UITextData data_Cond = new UITextData();
					data_Cond.color = Color.black;
					data_Cond.fontSize = 26;
					data_Cond.text = "    需要: ";
					foreach (ConditionEntry cond in actPart.condSet.condList)
					{
						// Each condition ends with a newline and indentation so the next one lines
						// up under the first.
						data_Cond.text += cond.desc + "\n            ";
					}
					dataList.Add(data_Cond);
				}
			}
		}
		return dataList;
	}

	protected List<UITextData> getItemActDesc(ItemGoods item)
	{
		List<UITextData> dataList = new List<UITextData>();
		// Made items get a leading green tag, and the action lines after it follow the same rules
		// as the overload above with a different prefix.
		if (item.isMade)
		{
			UITextData data_Made = new UITextData();
			data_Made.color = Color.green;
			data_Made.fontSize = 24;
			data_Made.text = "(手工制品)";
			dataList.Add(data_Made);
		}
		Dictionary<int, TBL_Action> actDict = TableDataManager<TBL_Action>.instance.getTbls(0);
		ItemData.ItemState state = item.state;
		foreach (ItemData.ActionPart actPart in state.actPartList)
		{
			TBL_Action act_tab;
			if (actDict.TryGetValue(int.Parse(actPart.actionId), out act_tab))
			{
				UITextData data_item = new UITextData();
				data_item.color = Color.blue;
				data_item.fontSize = 28;
				data_item.text = "行为:" + act_tab.Name;
				dataList.Add(data_item);
				if (actPart.condSet.condList.Count > 0)
				{
					UITextData data_Cond = new UITextData();
					data_Cond.color = Color.black;
					data_Cond.fontSize = 26;
					data_Cond.text = "    需要: ";
					foreach (ConditionEntry cond in actPart.condSet.condList)
					{
						data_Cond.text += cond.desc + "\n            ";
					}
					dataList.Add(data_Cond);
				}
			}
		}
		return dataList;
	}

	protected void _updatePageUI(int pageNum, int childrenCount, GameObject childrenTemplate, GameObject parent, onPageUIUpdate del = null)
	{
		for (int i = 0; i < childrenCount; i++)
		{
			GameObject gameObject = Instantiate(childrenTemplate);
			// Passing false keeps the template's local layout under the parent, and the callback
			// receives the page number and the item's index on that page.
			gameObject.transform.SetParent(parent.transform, false);
			if (del != null )
			{
				del(pageNum, i, gameObject);
			}
		}
	}

	protected void _updatePageNumUI(int pageNum, int maxPageCount, Text uiTextPageNum, GameObject uiBtnTurnLeft, GameObject uiBtnTurnRight)
	{
		// Page numbers are zero-based inside the code: page 0 shows "1" with the left button
		// hidden, and page 2 of 3 hides the right button.
		uiTextPageNum.text = (pageNum + 1).ToString();
		if (pageNum > 0)
		{
			uiBtnTurnLeft.SetActive(true);
		}
		else
		{
			uiBtnTurnLeft.SetActive(false);
		}
		if (maxPageCount > pageNum + 1)
		{
			uiBtnTurnRight.SetActive(true);
		}
		else
		{
			uiBtnTurnRight.SetActive(false);
		}
	}

	// Message
	public virtual void onCloseBtnClicked()
	{
		GameWorld.Player.actController.stopAction(ActionController.ActionEndType.Compel, false);
		
		// 检测时间加速
		var player = GameWorld.Player;
		// If the player is inside goods when the panel closes, the time speed-up lock is set.
		if (player.currentEnterGoods != null)
		{
			var system = GameWorldManager.instance.system;
			system.speedUpLock = true;
		}
		
		Destroy(gameObject);
	}
}
