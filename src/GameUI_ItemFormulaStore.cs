using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the formulas that the player knows and the goods can make, one row each, forwards the
/// row selection through its event and makes the selected formula.
/// </summary>
public class GameUI_ItemFormulaStore : MonoBehaviour
{
	/*** field ***/
	// outer link
	public GameUI_ItemFormulaOption objFormula;
	public RectTransform uiFormulaGroup;

	// inner link
	private List<GameUI_ItemFormulaOption> m_formulaList = new List<GameUI_ItemFormulaOption>();
	private GameUI_ItemFormulaOption m_curFormula;


	/*** event ***/
	public delegate void onFormulaSelectDel(GameUI_ItemFormulaOption formulaOpt);
	public event onFormulaSelectDel onFormulaSelectEvent;


	/*** function ***/
	/// <summary>
	/// Uses the same mask rules as Player.haveMakeAct: listed formula ids only, or every formula
	/// of the class when the list is empty; unknown classes are skipped.
	/// </summary>
	public void init(Goods goods)
	{
		clear();

		var player = GameWorld.Player;
		GameItemFormulaManager mng = GameItemFormulaManager.instance;
		foreach (Goods.ItemMakeFormulaMask fm in goods.itemMakeClassList) {
			if (!mng.itemFormulaClassDict.ContainsKey(fm.makeClassName)) {
				continue;
			}
			if (fm.itemFormulaIdList.Count > 0) {
				foreach (string fid in fm.itemFormulaIdList) {
					ItemFormulaData data = mng.getItemFormulaData(fid);
					if (data != null && player.subInfo.itemFormulaList.Contains(data.id)) {
						_createFormulaOpt(data);
					}
				}
			} else {
				foreach (ItemFormulaData data in mng.itemFormulaClassDict[fm.makeClassName]) {
					if (player.subInfo.itemFormulaList.Contains(data.id)) {
						_createFormulaOpt(data);
					}
				}
			}
		}
	}

	public void open() {
		gameObject.SetActive(true);
	}

	public void close() {
		restoration();
		gameObject.SetActive(false);
	}

	public void clear() {
		m_curFormula = null;
		foreach (GameUI_ItemFormulaOption opt in m_formulaList) {
			DestroyImmediate(opt.gameObject);
		}
		m_formulaList.Clear();
	}

	public void restoration() {
		_onFormulaClicked(null);
	}

	public void destroy() {
		Destroy(this.gameObject);
	}

	private void _createFormulaOpt(ItemFormulaData data) {
		GameUI_ItemFormulaOption opt = Instantiate(objFormula);
		m_formulaList.Add(opt);

		opt.set(data);
		opt.setSelected(false);
		opt.transform.SetParent(uiFormulaGroup, false);

		opt.onClickedEvent += _onFormulaClicked;
	}

	private void _onFormulaClicked(GameUI_ItemFormulaOption opt) {
		if (m_curFormula == opt) {
			return;
		}

		if (m_curFormula != null) {
			m_curFormula.setSelected(false);
		}
		m_curFormula = opt;

		if (opt != null) {
			opt.setSelected(true);
			if (onFormulaSelectEvent != null) {
				onFormulaSelectEvent(opt);
			}
			_make(opt.formulaData);
		}
	}

	/// <summary>
	/// Quick make: each consume entry takes the first matching item of the user's pack or an
	/// entered storage; the make is refused when check fails on that choice.
	/// </summary>
	private void _make(ItemFormulaData data) {
		Player player = GameWorld.Player;
		GameItemMakeAction makeAct = new GameItemMakeAction(data, GameItemMakeAction.State.QuickReady, player);
		makeAct.clear();

		List<ItemGoods> items = new List<ItemGoods>(player.goodsPack.itemList);
		if (player.currentEnterGoods.storeType == Goods.StoreType.Storage) {
			items.AddRange(player.currentEnterGoods.goodsPack.itemList);
		}
		List<Dictionary<string, ItemFormulaData.ConsumeItemInfo>> consumes = new List<Dictionary<string, ItemFormulaData.ConsumeItemInfo>>(data.mainConsumeItemList);
		consumes.AddRange(data.subConsumeItemList);
		foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> consume in consumes) {
			ItemGoods ig = items.Find(i => GameItemMakeAction.checkMaterialItem(i, consume.Values));
			if (ig != null) {
				makeAct.setItemMaterial(ig);
			}
		}
		if (data.makeType == ItemFormulaData.MakeType.Revise) {
			makeAct.setReviseItem(items.Find(i => i.itemId == data.resultList_reviseInfo.itemId && (data.resultList_reviseInfo.state == string.Empty || i.stateIndexName == data.resultList_reviseInfo.state)));
		}

		if (!makeAct.check()) {
			player.say("材料或技能不够...", 6);
			return;
		}
		player.doAction(makeAct.createActOption(null).createAction(player.currentEnterGoods));
	}
}
