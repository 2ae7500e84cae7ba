/*
 * Drives one crafting attempt from a formula. The player's chosen materials and the formula's
 * skill needs are folded into a make time, a quality rate and a material surcharge. check decides
 * whether the attempt may go ahead, and buildItemMakeInfo consumes material durability and yields
 * the product. Materials come from the player's own pack, plus the pack of the goods the player is
 * inside when that goods is storage-type. The usual order is construct, clear, then
 * setItemMaterial for each material (each call recalculates through updateInfo), then check and
 * buildItemMakeInfo. Formulas that don't finish at once hand a GameItemMakeInfo to the new item
 * and switch the action to Making, where it no longer builds.
 */
using System.Collections;
using System.Collections.Generic;
using GameLogic;
using UnityEngine;

public class GameItemMakeAction : GameLogic.IActionChecker
{
	/// <summary>
	/// QuickReady checks the packs directly and Ready checks the materials already picked. Making
	/// is the state after a non-instant build, or when the action is rebuilt from saved make info.
	/// </summary>
	public enum State
	{
		QuickReady = 0,
		Ready = 1,
		Making = 2,
		MakeEnd = 3
	}

	private GoodsPack m_workbenchPack;

	private GoodsPack m_userPack;

	/// <summary>
	/// Chosen materials are keyed by item id, so a second material with the same id replaces the
	/// first.
	/// </summary>
	private Dictionary<string, ItemGoods> m_materialDict = new Dictionary<string, ItemGoods>();

	/// <summary>
	/// Holds the required skill levels after material features have raised or lowered them; clear
	/// and updateInfo rebuild it from m_initSkillLv.
	/// </summary>
	private Dictionary<string, int> m_skillLvDict = new Dictionary<string, int>();

	/// <summary>
	/// Holds the formula's base skill levels, filled once by the first constructor.
	/// </summary>
	private Dictionary<string, int> m_initSkillLv = new Dictionary<string, int>();

	private GameItemMakeAction.State m_state;

	private ItemFormulaData m_formulaData;

	private List<Feature> m_features = new List<Feature>();

	private ItemGoods m_reviseItem;

	/// <summary>
	/// Percent added to main-material durability loss, summed from features; a value of 50 makes a
	/// loss of 20 cost 30.
	/// </summary>
	private double m_materialConsumeAddRate;

	/// <summary>
	/// Base make time plus feature percentages, minus skill reductions, never below the formula's
	/// fastestMakeTime.
	/// </summary>
	private double m_makeTime;

	private double m_tempCompletionRate;

	/// <summary>
	/// Quality rate kept within 0 to 100 and passed to getMakeLv.
	/// </summary>
	private double m_qualityRate;

	private Player m_player;

	private GameItemMakeInfo m_makeInfo;

	public GameItemMakeInfo makeInfo
	{
		get
		{
			return m_makeInfo;
		}
	}

	public Dictionary<string, int> skillLvDict
	{
		get
		{
			return m_skillLvDict;
		}
	}

	public double makeTime
	{
		get
		{
			return m_makeTime;
		}
	}

	public ItemFormulaData formulaData
	{
		get
		{
			return m_formulaData;
		}
	}

	public Dictionary<string, ItemGoods> materialItemDict
	{
		get
		{
			return m_materialDict;
		}
	}

	public List<Feature> features
	{
		get
		{
			return m_features;
		}
	}

	public double materialConsumeAddRate
	{
		get
		{
			return m_materialConsumeAddRate;
		}
	}

	public double onceMakeCompletionRate
	{
		get
		{
			return m_tempCompletionRate;
		}
		set
		{
			m_tempCompletionRate = value;
		}
	}

	public double actDelayTime
	{
		get
		{
			return 0.0;
		}
	}

	public double actEndTime
	{
		get
		{
			return 0.0;
		}
	}

	public bool unusableHardAct
	{
		get
		{
			return false;
		}
	}

	public string unusableWord
	{
		get
		{
			return string.Empty;
		}
	}

	public bool endStopAct
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// m_skillLvDict stays empty until clear or updateInfo copies m_initSkillLv into it, so clear
	/// should run before check for skill needs to be tested.
	/// </summary>
	public GameItemMakeAction(ItemFormulaData formulaData, GameItemMakeAction.State state, Player user)
	{
		m_state = state;
		m_userPack = user.goodsPack;
		// The workbench pack is used only when the player is inside a goods whose store type is
		// Storage; otherwise it is null and only the user's pack supplies materials.
		m_workbenchPack = ((!(user.currentEnterGoods != null) || user.currentEnterGoods.storeType != Goods.StoreType.Storage) ? null : user.currentEnterGoods.goodsPack);
		m_formulaData = formulaData;
		m_player = user;
		foreach (ItemFormulaData.SkillInfo skillInfo in m_formulaData.skillInfoList)
		{
			m_initSkillLv[skillInfo.skillName] = skillInfo.skillLevel;
		}
	}

	/// <summary>
	/// Wraps a make already in progress; only the formula and make info are set, so the packs,
	/// player and base skill levels are absent.
	/// </summary>
	public GameItemMakeAction(GameItemMakeInfo makeInfo)
	{
		m_state = GameItemMakeAction.State.Making;
		m_makeInfo = makeInfo;
		m_formulaData = m_makeInfo.formula;
	}

	/// <summary>
	/// Checks the world player's current skill levels against the formula's base requirements only,
	/// ignoring any changes made by features.
	/// </summary>
	public static bool checkSkill(ItemFormulaData formula)
	{
		Player player = GameWorld.Player;
		foreach (ItemFormulaData.SkillInfo skillInfo in formula.skillInfoList)
		{
			if (player.skillManager.getSkill(skillInfo.skillName).level < skillInfo.skillLevel)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Every main consume group must be matched by at least one item; an empty item collection
	/// fails unless the formula has no main groups.
	/// </summary>
	public static bool checkMaterialItem(IEnumerable<ItemGoods> items, ItemFormulaData formula)
	{
		foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> mainConsumeItem in formula.mainConsumeItemList)
		{
			bool flag = false;
			foreach (ItemGoods item in items)
			{
				if (checkMaterialItem(item, mainConsumeItem.Values))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// An item matches when its id equals an entry's, the entry's state is empty or equals the
	/// item's state, and the item's durability rate is at least the entry's durability loss.
	/// </summary>
	public static bool checkMaterialItem(ItemGoods ig, IEnumerable<ItemFormulaData.ConsumeItemInfo> consumeItemInfoList)
	{
		foreach (ItemFormulaData.ConsumeItemInfo consumeItemInfo in consumeItemInfoList)
		{
			if (ig.itemId != consumeItemInfo.itemId)
			{
				continue;
			}
			if (consumeItemInfo.state == string.Empty || ig.stateIndexName == consumeItemInfo.state)
			{
				double num = consumeItemInfo.durabilityLoss;
				if (ig.durabilityRate >= num)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same match as the static overload, but with featureActive the needed durability is raised by
	/// m_materialConsumeAddRate percent and clamped to 0 to 100; loss 20 at rate -150 gives -10,
	/// which becomes 0.
	/// </summary>
	private bool _checkMaterialItem(ItemGoods ig, IEnumerable<ItemFormulaData.ConsumeItemInfo> consumeItemInfoList, bool featureActive = false)
	{
		foreach (ItemFormulaData.ConsumeItemInfo consumeItemInfo in consumeItemInfoList)
		{
			if (ig.itemId != consumeItemInfo.itemId)
			{
				continue;
			}
			if (consumeItemInfo.state == string.Empty || ig.stateIndexName == consumeItemInfo.state)
			{
				double num = consumeItemInfo.durabilityLoss;
				if (featureActive)
				{
					num = consumeItemInfo.durabilityLoss + consumeItemInfo.durabilityLoss * m_materialConsumeAddRate * 0.01;
					if (num < 0.0)
					{
						num = 0.0;
					}
					else if (num > 100.0)
					{
						num = 100.0;
					}
				}
				if (ig.durabilityRate >= num)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Skill needs are tested first in every state, then the state decides how materials are
	/// checked; falling through the switch returns true, so Making with a non-instant formula
	/// passes on skills alone.
	/// </summary>
	public bool check(IEnumerable<ConditionSet> condRevise = null)
	{
		Player player = GameWorld.Player;
		foreach (KeyValuePair<string, int> item in m_skillLvDict)
		{
			if (player.skillManager.getSkill(item.Key).level < item.Value)
			{
				return false;
			}
		}
		switch (m_state)
		{
		case State.QuickReady:
		{
			// Searches a combined copy of both packs' item lists using the surcharged durability
			// rule, needing one matching item per main group.
			List<ItemGoods> packItems = new List<ItemGoods>(m_userPack.itemList);
			if (m_workbenchPack != null)
			{
				packItems.AddRange(m_workbenchPack.itemList);
			}
			foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> mainConsumeItem in m_formulaData.mainConsumeItemList)
			{
				bool found = false;
				foreach (ItemGoods candidate in packItems)
				{
					if (_checkMaterialItem(candidate, mainConsumeItem.Values, true))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			// Revise formulas also need an item in the packs that matches the revise target's id
			// and, when one is given, its state.
			if (m_formulaData.makeType == ItemFormulaData.MakeType.Revise)
			{
				foreach (ItemGoods candidate in packItems)
				{
					if (m_formulaData.resultList_reviseInfo.itemId == candidate.itemId && (m_formulaData.resultList_reviseInfo.state == string.Empty || m_formulaData.resultList_reviseInfo.state == candidate.stateIndexName))
					{
						return true;
					}
				}
				return false;
			}
			break;
		}
		// Only checks that each main group has a selected material with a matching id; durability
		// is not rechecked here.
		case State.Ready:
			foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> mainConsumeItem in m_formulaData.mainConsumeItemList)
			{
				bool flag = false;
				foreach (ItemFormulaData.ConsumeItemInfo value in mainConsumeItem.Values)
				{
					if (m_materialDict.ContainsKey(value.itemId) && m_materialDict[value.itemId] != null)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					return false;
				}
			}
			if (m_formulaData.makeType == ItemFormulaData.MakeType.Revise && m_reviseItem == null)
			{
				return false;
			}
			break;
		// An instant formula repeats the QuickReady pack search; other formulas skip material
		// checks.
		case State.Making:
		{
			if (!m_formulaData.onceMake)
			{
				break;
			}
			List<ItemGoods> packItems = new List<ItemGoods>(m_userPack.itemList);
			if (m_workbenchPack != null)
			{
				packItems.AddRange(m_workbenchPack.itemList);
			}
			foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> mainConsumeItem in m_formulaData.mainConsumeItemList)
			{
				bool found = false;
				foreach (ItemGoods candidate in packItems)
				{
					if (_checkMaterialItem(candidate, mainConsumeItem.Values, true))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					return false;
				}
			}
			if (m_formulaData.makeType == ItemFormulaData.MakeType.Revise)
			{
				foreach (ItemGoods candidate in packItems)
				{
					if (m_formulaData.resultList_reviseInfo.itemId == candidate.itemId && (m_formulaData.resultList_reviseInfo.state == string.Empty || m_formulaData.resultList_reviseInfo.state == candidate.stateIndexName))
					{
						return true;
					}
				}
				return false;
			}
			break;
		}
		}
		return true;
	}

	/// <summary>
	/// Resets every per-attempt value and restores the base skill needs; it relies on
	/// m_formulaData, which both constructors set.
	/// </summary>
	public void clear()
	{
		m_reviseItem = null;
		m_makeInfo = null;
		m_qualityRate = 0.0;
		m_makeTime = m_formulaData.makeTime;
		m_tempCompletionRate = 0.0;
		m_materialDict.Clear();
		m_features.Clear();
		m_materialConsumeAddRate = 0.0;
		m_skillLvDict.Clear();
		foreach (KeyValuePair<string, int> item in m_initSkillLv)
		{
			m_skillLvDict[item.Key] = item.Value;
		}
	}

	public void setReviseItem(ItemGoods ig)
	{
		m_reviseItem = ig;
	}

	/// <summary>
	/// Replacing by id and then recomputing means that features from a replaced material drop out
	/// of every derived value.
	/// </summary>
	public void setItemMaterial(ItemGoods ig)
	{
		m_materialDict[ig.itemId] = ig;
		updateInfo();
	}

	/// <summary>
	/// Returns null in the Making state, for revise formulas (the revised item is changed in
	/// place), and when the weighted pick has an empty item id.
	/// </summary>
	public ItemGoods buildItemMakeInfo()
	{
		if (m_state == GameItemMakeAction.State.Making)
		{
			return null;
		}
		ItemGoods itemGoods = null;
		foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> mainConsumeItem in m_formulaData.mainConsumeItemList)
		{
			foreach (KeyValuePair<string, ItemGoods> material in m_materialDict)
			{
				if (mainConsumeItem.ContainsKey(material.Key))
				{
					// Main materials lose their formula loss scaled by the surcharge, so a loss of
					// 20 at rate 50 removes 30; a material listed in several groups loses
					// durability once per group.
					material.Value.durability -= mainConsumeItem[material.Key].durabilityLoss * (1.0 + 0.01 * m_materialConsumeAddRate);
				}
			}
		}
		foreach (Dictionary<string, ItemFormulaData.ConsumeItemInfo> subConsumeItem in m_formulaData.subConsumeItemList)
		{
			foreach (KeyValuePair<string, ItemGoods> material in m_materialDict)
			{
				if (subConsumeItem.ContainsKey(material.Key))
				{
					// Sub materials lose their plain loss, without the surcharge.
					material.Value.durability -= subConsumeItem[material.Key].durabilityLoss;
				}
			}
		}
		if (m_formulaData.makeType == ItemFormulaData.MakeType.Revise)
		{
			// A level-10 roll sets durability to 100 or lifetime to the item data's full lifetime,
			// and a level-4 roll gives 40 or 40 percent; usage-rate revises always go to 100
			// whatever the roll.
			int makeLv = getMakeLv(m_qualityRate);
			switch (m_formulaData.resultList_reviseInfo.reviseType)
			{
			case ItemData.LossValueType.Durability:
				m_reviseItem.durability = 10 * makeLv;
				break;
			case ItemData.LossValueType.LifeTime:
				m_reviseItem.lifeTime = m_reviseItem.itemData.lifeTime * 0.1 * (double)makeLv;
				break;
			case ItemData.LossValueType.UsageRate:
				m_reviseItem.usageRate = 100.0;
				break;
			}
		}
		else
		{
			// Results and weights are filled in the same order so that Func.Random pairs each
			// result with its own weight.
			List<int> weights = new List<int>();
			List<ItemFormulaData.ResultItem> results = new List<ItemFormulaData.ResultItem>();
			foreach (ItemFormulaData.ResultItem resultItem in m_formulaData.resultList_Item)
			{
				results.Add(resultItem);
				weights.Add(resultItem.weight);
			}
			ItemFormulaData.ResultItem picked = Func.Random(results, weights);
			if (picked.itemId == string.Empty)
			{
				return null;
			}
			ItemData itemData = ItemFactory.instance.getItemData(picked.itemId);
			if (m_formulaData.onceMake)
			{
				// Instant formulas create the item with its rolled quality level at once.
				itemGoods = m_userPack.create(itemData, getMakeLv(m_qualityRate), true);
				itemGoods.usageRate = picked.usageRate;
			}
			else
			{
				// Other formulas create the item at level 0 and attach make info carrying the
				// quality rate, starting usage rate, material features and speed for finishing it
				// later.
				itemGoods = m_userPack.create(itemData, 0, false);
				itemGoods.usageRate = picked.usageRate;
				m_state = GameItemMakeAction.State.Making;
				m_makeInfo = new GameItemMakeInfo();
				m_makeInfo.setOwner(itemGoods);
				m_makeInfo.formula = m_formulaData;
				m_makeInfo.qualityRatio = m_qualityRate;
				m_makeInfo.initUsageRate = picked.usageRate;
				// The speed is the reciprocal of the make time: a make time of 50 gives 0.02.
				m_makeInfo.makeSpeed = 1.0 / m_makeTime;
				foreach (ItemGoods value in m_materialDict.Values)
				{
					m_makeInfo.features.AddRange(value.features);
				}
				itemGoods.makeInfo = m_makeInfo;
			}
		}
		return itemGoods;
	}

	/// <summary>
	/// Recomputes every derived value from the base formula and the current materials, so repeated
	/// calls don't pile up.
	/// </summary>
	public void updateInfo()
	{
		m_makeTime = m_formulaData.makeTime;
		m_qualityRate = 0.0;
		m_materialConsumeAddRate = 0.0;
		m_features.Clear();
		m_skillLvDict.Clear();
		foreach (KeyValuePair<string, int> initSkill in m_initSkillLv)
		{
			m_skillLvDict[initSkill.Key] = initSkill.Value;
		}
		foreach (ItemGoods value in m_materialDict.Values)
		{
			m_features.AddRange(value.features);
			foreach (Feature feature in value.features)
			{
				m_materialConsumeAddRate += feature.makeFeature.addConsumeDurability;
				// addMakeTime is a percent of the base make time: a base of 60 with +20 adds 12.
				m_makeTime += feature.makeFeature.addMakeTime * 0.01 * m_formulaData.makeTime;
				m_qualityRate += feature.makeFeature.addQualityRate;
				// A feature's skill change adds to an existing need and removes it once it reaches
				// 0 or below; a skill not yet needed is added only for a positive value.
				foreach (KeyValuePair<string, int> needSkill in feature.makeFeature.needSkillDict)
				{
					if (m_skillLvDict.ContainsKey(needSkill.Key))
					{
						m_skillLvDict[needSkill.Key] += needSkill.Value;
						if (m_skillLvDict[needSkill.Key] <= 0)
						{
							m_skillLvDict.Remove(needSkill.Key);
						}
					}
					else if (needSkill.Value > 0)
					{
						m_skillLvDict[needSkill.Key] = needSkill.Value;
					}
				}
			}
		}
		// The bonus grows linearly from the needed level up to makeQualityReviseMaxLevel. With
		// need 3, max 8 and player level 6 the ratio is 3/5 = 0.6, adding 0.6 of makeQualityRatio
		// to quality and taking 0.6 of makeTimeRevise off the time. Levels above the max count as
		// the max, and the ratio is 0 at or below the need, or when the max isn't above the need.
		foreach (ItemFormulaData.SkillInfo skillInfo in m_formulaData.skillInfoList)
		{
			// The dictionary indexer throws unless every formula skill exists in the player's
			// skill dictionary.
			int level = m_player.skillManager.skillDict[skillInfo.skillName].level;
			double levelSpan = (double)skillInfo.makeQualityReviseMaxLevel - (double)skillInfo.skillLevel;
			double levelsAboveNeed = (double)((level <= skillInfo.makeQualityReviseMaxLevel) ? level : skillInfo.makeQualityReviseMaxLevel) - (double)skillInfo.skillLevel;
			double bonusRatio = 0.0;
			if (levelsAboveNeed > 0.0 && levelSpan > 0.0)
			{
				bonusRatio = levelsAboveNeed / levelSpan;
			}
			m_qualityRate += (double)skillInfo.makeQualityRatio * bonusRatio;
			m_makeTime -= (double)skillInfo.makeTimeRevise * bonusRatio;
		}
		// Feature and skill changes can push the time below the formula's floor, so it is clamped
		// back to fastestMakeTime.
		if (m_makeTime < (double)m_formulaData.fastestMakeTime)
		{
			m_makeTime = m_formulaData.fastestMakeTime;
		}
		if (m_qualityRate > 100.0)
		{
			m_qualityRate = 100.0;
		}
		else if (m_qualityRate < 0.0)
		{
			m_qualityRate = 0.0;
		}
	}

	public ActionOption createActOption(ItemGoods owner)
	{
		// Wraps this action in an ActionOption on the goods the player has entered, with owner as
		// the item.
		return new ActionOption("8", GameWorld.Player.currentEnterGoods, owner, this);
	}

	/// <summary>
	/// Halving maps the 0 to 100 quality rate to 0 to 50, so the weights move at most halfway from
	/// the low table to the high one. Both tables sum to 1000, so the total stays 1000. At quality
	/// 100, level 1 weighs (10 - 365) * 50 / 100 + 365 = 187.5.
	/// </summary>
	public static int getMakeLv(double qualityRate)
	{
		qualityRate /= 2.0;
		List<double> lowQualityWeights = new List<double>
		{
			0.0, 365.0, 280.0, 150.0, 100.0, 30.0, 25.0, 20.0, 15.0, 10.0,
			5.0
		};
		List<double> highQualityWeights = new List<double>
		{
			0.0, 10.0, 20.0, 30.0, 40.0, 150.0, 250.0, 200.0, 150.0, 100.0,
			50.0
		};
		List<double> weights = new List<double>();
		for (int i = 0; i < lowQualityWeights.Count; i++)
		{
			double weight = (highQualityWeights[i] - lowQualityWeights[i]) * qualityRate / 100.0 + lowQualityWeights[i];
			weights.Add(weight);
		}
		double total = 0.0;
		foreach (double item in weights)
		{
			total += item;
		}
		// Unity's float Random.Range includes both ends; subtracting weights in order picks a
		// level, and level 0, whose weight is 0, comes out only for a roll of exactly 0.
		double roll = Random.Range(0f, (float)total);
		int level = 0;
		foreach (double levelWeight in weights)
		{
			roll -= levelWeight;
			if (roll <= 0.0)
			{
				return level;
			}
			level++;
		}
		return level;
	}
}
