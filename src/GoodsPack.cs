/*
 * Keeps an inventory of item objects for one owner and offers queries, creation, stacking,
 * transfer, time updates and saving over that list. Every add or remove goes through the same
 * chain: item events are hooked or unhooked, itemList changes, the owner is told, then _onAddItem
 * or _onRemoveItem recomputes m_weight and raises the public events. Stackable items merge by
 * adding to durability, which acts as the stack quantity. Two static tables map condition and
 * function names to lambdas that cast the target to GoodsPack and call these methods. bind must be
 * called before any create, transfer or clear, since those reach m_owner.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GameLogic;
using System.IO;
using System.Xml;

/// <summary>
/// Unity serializes the public fields below; m_owner is private and has to be set again through
/// bind.
/// </summary>
[System.Serializable]
public class GoodsPack : ILogicObject
{
    /// <summary>
    /// Divides elapsed game time in onGameTimeUpdate: 1 passes time through unchanged, 2 halves it,
    /// and 0 stops item time updates.
    /// </summary>
    public float freshKeepingRate = 1;
    /// <summary>
    /// Capacity that weightRate divides by; a value of 0 makes weightRate report 0 instead of
    /// dividing by zero.
    /// </summary>
    public double weightLimit;
    private IGoodsPackOwner m_owner;
    /// <summary>
    /// Sum of item weights, rebuilt from scratch by _updateWeight on each add or remove and set to
    /// 0 by clear.
    /// </summary>
    private double m_weight;
    private bool m_needUpdateWeight;
    
    public const string NAME_COND_SpaceNumGreaterEqual = "负重比大于等于";
    public const string NAME_COND_SpaceNumLessEqual = "负重比小于等于";
    public const string NAME_COND_ItemNumRange = "道具数量区间";
    public const string NAME_COND_ItemDurableRange = "道具耐久区间";
    public const string NAME_COND_ItemUsageRate = "道具用量区间";
    public const string NAME_COND_ItemLifeTimeGreaterEqual = "道具时间大于等于";
    public const string NAME_COND_ItemLifeTimeLessEqual = "道具时间小于等于";
    public const string NAME_COND_ItemClassNumRange = "某类道具数量区间";
    public const string NAME_COND_ItemClassDurableRange = "某类道具耐久区间";
    public const string NAME_COND_ItemClassUsageRateRange = "某类道具用量区间";
    public const string NAME_COND_ItemClassLifeTimeGreaterEqual = "某类道具时间大于等于";
    public const string NAME_COND_ItemClassLifeTimeLessEqual = "某类道具时间小于等于";
    public const string NAME_COND_ItemHave = "拥有道具";
    public const string NAME_COND_ItemStateHave = "拥有某状态道具";
    public const string NAME_COND_ItemClassHave = "拥有某类道具";
    public const string NAME_COND_ItemInfoHave = "拥有某道具(属性)";
    public const string NAME_COND_ItemHaveMade = "拥有某道具(生产)";
    /// <summary>
    /// Static and shared by every pack; each lambda casts its target to GoodsPack, so it only works
    /// when that is the target type. Range entries read args.valueList[0] as the lower bound and
    /// [1] as the upper.
    /// </summary>
    public static Dictionary<string, ConditionData> _condDict = new Dictionary<string, ConditionData>
    {
        { NAME_COND_SpaceNumGreaterEqual, new ConditionData(NAME_COND_SpaceNumGreaterEqual, ValueArgs.Type.Int, new List<ArgsInputType>{ArgsInputType.Int}, (target, args)=>{return (target as GoodsPack).weightRate * 100 >= args.value;})},
        { NAME_COND_SpaceNumLessEqual, new ConditionData(NAME_COND_SpaceNumLessEqual, ValueArgs.Type.Int, new List<ArgsInputType>{ArgsInputType.Int}, (target, args)=>{return (target as GoodsPack).weightRate * 100 <= args.value;})},

        {NAME_COND_ItemNumRange,new ConditionData(NAME_COND_ItemNumRange, ValueArgs.Type.ShowStr, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.UIntRange}, (target, args)=>{
            // Counts every item with this id, complete or not; both bounds are inclusive, so a
            // range of 2 to 2 needs exactly two items.
            int count= (target as GoodsPack).findItems(args.str).Count;
            return count >= args.valueList[0] && count <= args.valueList[1];
        },"道具[0]数量[1]~[2]个")
        },
        {NAME_COND_ItemDurableRange,new ConditionData(NAME_COND_ItemDurableRange, ValueArgs.Type.ShowStr, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.RatioRange}, (target, args)=>{
            // The durability and usage range helpers test only the first item with the id, with
            // the upper bound exclusive.
            return (target as GoodsPack).itemDurableRateInRange(args.str,args.valueList[0],args.valueList[1]);
            },"道具[0]耐久[1]%~[2]%")
        },
        {NAME_COND_ItemUsageRate,new ConditionData(NAME_COND_ItemUsageRate, ValueArgs.Type.ShowStr, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.RatioRange}, (target, args)=>{
            return (target as GoodsPack).itemUsageRateInRange(args.str,args.valueList[0],args.valueList[1]);
            },"道具[0]用量[1]%~[2]%")
        },
        {NAME_COND_ItemLifeTimeGreaterEqual,new ConditionData(NAME_COND_ItemLifeTimeGreaterEqual, ValueArgs.Type.Value2Mix, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.Int}, (target, args)=>{
            return (target as GoodsPack).itemLifeTimeGreaterEqual(args.str,args.value);
            },"道具[0]时间大于等于[1]分钟")
        },
        {NAME_COND_ItemLifeTimeLessEqual,new ConditionData(NAME_COND_ItemLifeTimeLessEqual, ValueArgs.Type.Value2Mix, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.Int}, (target, args)=>{
            return (target as GoodsPack).itemLifeTimeLessEqual(args.str,args.value);
            },"道具[0]时间小于等于[1]分钟")
        },
        {NAME_COND_ItemClassNumRange,new ConditionData(NAME_COND_ItemClassNumRange, ValueArgs.Type.ShowStrIndex, new List<ArgsInputType>{ArgsInputType.ItemClass,ArgsInputType.UIntRange}, (target, args)=>{
            // Class matching here uses item.classId through findItemsByClass, while ItemClassHave
            // below uses item.itemData.classId.
            int count= (target as GoodsPack).findItemsByClass(args.index).Count;
            return count >= args.valueList[0] && count <= args.valueList[1];
        },"[0]类道具数量[1]~[2]个")
        },
        {NAME_COND_ItemClassDurableRange,new ConditionData(NAME_COND_ItemClassDurableRange, ValueArgs.Type.ShowStrIndex, new List<ArgsInputType>{ArgsInputType.ItemClass,ArgsInputType.RatioRange}, (target, args)=>{
            return (target as GoodsPack).itemDurableRateInRangeByClass(args.index,args.valueList[0],args.valueList[1]);
            },"[0]类道具耐久[1]%~[2]%")
        },
        {NAME_COND_ItemClassUsageRateRange,new ConditionData(NAME_COND_ItemClassUsageRateRange, ValueArgs.Type.ShowStrIndex, new List<ArgsInputType>{ArgsInputType.ItemClass,ArgsInputType.RatioRange}, (target, args)=>{
            return (target as GoodsPack).itemUsageRateInRangeByClass(args.index,args.valueList[0],args.valueList[1]);
            },"[0]类道具用量[1]%~[2]%")
        },
        {NAME_COND_ItemClassLifeTimeGreaterEqual,new ConditionData(NAME_COND_ItemClassLifeTimeGreaterEqual, ValueArgs.Type.ShowNumIntFloat, new List<ArgsInputType>{ArgsInputType.ItemClass,ArgsInputType.Int}, (target, args)=>{
            return (target as GoodsPack).itemLifeTimeGreaterEqualByClass(args.index,args.value);
            },"[0]类道具时间大于等于[1]分钟")
        },
        {NAME_COND_ItemClassLifeTimeLessEqual,new ConditionData(NAME_COND_ItemClassLifeTimeLessEqual, ValueArgs.Type.ShowNumIntFloat, new List<ArgsInputType>{ArgsInputType.ItemClass,ArgsInputType.Int}, (target, args)=>{
            return (target as GoodsPack).itemLifeTimeLessEqualByClass(args.index,args.value);
            },"[0]类道具时间小于等于[1]分钟")
        },
        
        {NAME_COND_ItemHave,new ConditionData(NAME_COND_ItemHave, ValueArgs.Type.Check, new List<ArgsInputType>{ArgsInputType.Item}, (target, args)=>{
            // Passing true means incomplete items are ignored when looking for the id.
            return (target as GoodsPack).findItemGoods(args.str,true) != null;
            },"拥有道具[0]")},
        {NAME_COND_ItemStateHave,new ConditionData(NAME_COND_ItemStateHave, ValueArgs.Type.Value2Name_Double, new List<ArgsInputType>{ArgsInputType.ItemState}, (target, args)=>{
            // strList[0] is the item id and strList[1] the state name compared with
            // stateIndexName.
            return (target as GoodsPack).findItemGoodsWithState(args.strList[0],args.strList[1],true) != null;
            },"拥有道具[0]([1])")
        },
        {NAME_COND_ItemClassHave,new ConditionData(NAME_COND_ItemClassHave, ValueArgs.Type.ShowSome, new List<ArgsInputType>{ArgsInputType.ItemClass}, (target, args)=>{
            return (target as GoodsPack).findItemGoodsByClass(args.index) != null;
            },"拥有[0]类道具")
        },

        {NAME_COND_ItemInfoHave,new ConditionData(NAME_COND_ItemInfoHave, ValueArgs.Type.Value2Name_Double, new List<ArgsInputType>{ArgsInputType.ItemState,ArgsInputType.ItemLevel,ArgsInputType.ItemLevel,ArgsInputType.Bool}, (target, args)=>{
            // strList[2] and [3] are the inclusive level bounds and strList[4] is "1" for
            // complete; int.Parse throws FormatException if any of them is not an integer.
            return (target as GoodsPack).findItemAllInfo(args.strList[0],args.strList[1],int.Parse(args.strList[2]),int.Parse(args.strList[3]),int.Parse(args.strList[4])==1?true:false) != null;
            },"拥有[2]-[3]星[0]([1])")
        },
        {NAME_COND_ItemHaveMade,new ConditionData(NAME_COND_ItemHaveMade, ValueArgs.Type.ShowStr, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.ItemLevel,ArgsInputType.ItemLevel}, (target, args)=>{
            // Looks only for items whose isMade flag is true, with the level bounds truncated to
            // int.
            return (target as GoodsPack).findItemByMade(args.str,(int)args.valueList[0],(int)args.valueList[1],true) != null;
            },"拥有自产[1]-[2]星[0]")
        },
    };


    public const string NAME_FUNC_AddSpace = "增加道具空间";
    public const string NAME_FUNC_AddItem = "添加道具";
    public const string NAME_FUNC_AddItemAndInfo = "添加道具及属性";
    public const string NAME_FUNC_RemoveItem = "移除道具";
    public const string NAME_FUNC_RemoveItemInfo = "移除道具(属性)";
    public const string NAME_FUNC_AddItemDurableRatio = "按比增加道具耐久";
    public const string NAME_FUNC_AddItemLifeTime = "增加道具时间";
    public const string NAME_FUNC_AddItemUsageRate = "增加道具用量";
    public const string NAME_FUNC_AddItemRandom = "概率添加道具";
    /// <summary>
    /// Static and shared like _condDict; each lambda returns whether the action took effect, and
    /// the count and buf parameters are not used by any entry.
    /// </summary>
    public static Dictionary<string, FunctionData> _funcDict = new Dictionary<string, FunctionData>
    {
        { NAME_FUNC_AddSpace, new FunctionData(NAME_FUNC_AddSpace, ValueArgs.Type.Int, new List<ArgsInputType>{ArgsInputType.Int}, (target, args, count, buf)=>{
                (target as GoodsPack).weightLimit += (int)args.value;
                // args.value is truncated to int before being added, so 2.9 raises weightLimit by
                // 2.
                return true;})},
        { NAME_FUNC_AddItem, new FunctionData(NAME_FUNC_AddItem, ValueArgs.Type.Check, new List<ArgsInputType>{ArgsInputType.Item}, (target, args, count, buf)=>{
                // Goes through create(string, float, int) with its defaults: full durability and a
                // 100 chance.
                return (target as GoodsPack).create(args.str) != null;})},
        { NAME_FUNC_AddItemAndInfo,new FunctionData(NAME_FUNC_AddItemAndInfo, ValueArgs.Type.ShowStr,
                new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.ItemLevel,ArgsInputType.ItemDurability,ArgsInputType.ItemLifeTime,ArgsInputType.ItemUsageRate},
                (target, args, count, buf)=>{return (target as GoodsPack).create(args.str,(int)args.valueList[0],args.valueList[1],args.valueList[2],args.valueList[3])!=null;},
                "添加道具[0](LV[1]/[2]%/[3]分/[4]%)")
        },
        { NAME_FUNC_RemoveItem, new FunctionData(NAME_FUNC_RemoveItem, ValueArgs.Type.Check, new List<ArgsInputType>{ArgsInputType.Item},
                (target, args, count, buf)=>{ return (target as GoodsPack).destroyItem(args.str);}
            )},
        { NAME_FUNC_RemoveItemInfo, new FunctionData(NAME_FUNC_RemoveItemInfo, ValueArgs.Type.Value2Name_Double, new List<ArgsInputType>{ArgsInputType.ItemState,ArgsInputType.ItemLevel,ArgsInputType.ItemLevel,ArgsInputType.Bool},
                (target, args, count, buf)=>{
                    // Same argument layout as the ItemInfoHave condition; only the first matching
                    // item is removed.
                    var item = (target as GoodsPack).findItemAllInfo(args.strList[0],args.strList[1],int.Parse(args.strList[2]),int.Parse(args.strList[3]),int.Parse(args.strList[4])==1?true:false);
                    if(item == null)return false;
                    (target as GoodsPack).destroy(item);
                    return true;
                }
            )},
        { NAME_FUNC_AddItemDurableRatio, new FunctionData(NAME_FUNC_AddItemDurableRatio, ValueArgs.Type.Value2Mix, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.Ratio},
                    (target, args, count, buf)=>{
                        var item = (target as GoodsPack).findItemGoods(args.str);
                        if(item == null)return false;
                        // args.value is added as-is to the first item with the id, complete or
                        // not; weight is not recomputed here.
                        item.durability += args.value;
                        return true;
                    },"增加[0]道具[1]%耐久"
            )},
        { NAME_FUNC_AddItemLifeTime,new FunctionData(NAME_FUNC_AddItemLifeTime, ValueArgs.Type.Value2Mix, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.Int},
                    (target, args, count, buf)=>{
                        var item = (target as GoodsPack).findItemGoods(args.str);
                        if(item == null)return false;
                        // Adds to lifeTime of the first item with this id; returns false when the
                        // pack has none.
                        item.lifeTime += args.value;
                        return true;
                    },"增加[0]道具[1]分钟时间"
            )},
        {NAME_FUNC_AddItemUsageRate, new FunctionData(NAME_FUNC_AddItemUsageRate, ValueArgs.Type.Value2Mix,  new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.Ratio},
                    (target, args, count, buf)=>{
                        var item = (target as GoodsPack).findItemGoods(args.str);
                        if(item == null)return false;
                        // The AddItemRandom entry below calls create with durableRatio 1 and
                        // chance set to the truncated args.value.
                        item.usageRate += args.value;
                        return true;
                    },"增加[0]道具[1]%用量"
            )},
        { NAME_FUNC_AddItemRandom, new FunctionData(NAME_FUNC_AddItemRandom, ValueArgs.Type.Value2Mix, new List<ArgsInputType>{ArgsInputType.Item,ArgsInputType.Ratio},
                    (target, args, count, buf)=>{return (target as GoodsPack).create(args.str,1,(int)args.value)!=null;},"[1]%概率添加道具[0]"
            )},
    };

    public GoodsPack()
    {
    }
    public IGoodsPackOwner owner
    {
        get
        {
            return m_owner;
        }
    }
    public void bind(IGoodsPackOwner owner)
    {
        m_owner = owner;
    }

    /// <summary>
    /// An empty storeClassList accepts every class; otherwise the class id must be listed. give
    /// uses this to refuse transfers.
    /// </summary>
    public bool checkGoodsClass(int goodsClassId)
    {
        if(storeClassList.Count == 0)
        {
            return true;
        }
        return storeClassList.Contains(goodsClassId);
    }

    /// <summary>
    /// Class ids this pack accepts, checked by checkGoodsClass.
    /// </summary>
    public List<int> storeClassList = new List<int>();
    /// <summary>
    /// Hidden in the Inspector; the list is filled only through the create, swap and load paths so
    /// that events and weight stay in step.
    /// </summary>
    [HideInInspector]
    public List<ItemGoods> itemList = new List<ItemGoods>();
    public string packName;
    public double weightRate
    {
        // Example: m_weight 30 with weightLimit 120 gives 0.25. The SpaceNum conditions compare
        // it as a percent (25) with their int argument.
        get{ return weightLimit==0 ? 0 : m_weight / weightLimit;}
    }

    public delegate void onClear();
    public event onClear onClearEvent;

    public delegate void onAddItem(ItemGoods ig, double count=0);
    public event onAddItem onAddItemEvent;

    public delegate void onRemoveItem(ItemGoods ig, double count=0);
    public event onRemoveItem onRemoveItemEvent;

    public delegate void onItemStateChanged(ItemGoods ig, List<Feature> oldFeatures, List<Feature> newFeatures);
    public event onItemStateChanged onItemStateChangedEvent;

    public delegate void onItemActChanged(ItemGoods ig);
    public event onItemActChanged onItemActChangedEvent;

    /// <summary>
    /// The state-changed handler is optional and only attached when given; releaseEvent must get
    /// the same delegates to detach them.
    /// </summary>
    public void registerEvent(onAddItem onAdd, onRemoveItem onRemove, onItemStateChanged onStateChanged=null)
    {
        onAddItemEvent += onAdd;
        onRemoveItemEvent += onRemove;
        if(onStateChanged != null)
        {
            onItemStateChangedEvent += onStateChanged;
        }
    }
    public void releaseEvent(onAddItem onAdd, onRemoveItem onRemove, onItemStateChanged onStateChanged=null)
    {
        onAddItemEvent -= onAdd;
        onRemoveItemEvent -= onRemove;
        if(onStateChanged != null)
        {
            onItemStateChangedEvent -= onStateChanged;
        }
    }

    /// <summary>
    /// Returns a new list of every item with the id in list order; it is empty, never null, when
    /// nothing matches.
    /// </summary>
    public List<ItemGoods> findItems(string itemId)
    {
        List<ItemGoods> results = new List<ItemGoods>();
        foreach (var item in itemList)
        {
            if(item.itemId == itemId)
            {
                results.Add(item);
            }
        }
        return results;
    }
    /// <summary>
    /// Matches on item.classId; findItemGoodsByClass matches on item.itemData.classId instead.
    /// </summary>
    public List<ItemGoods> findItemsByClass(int classId)
    {
        List<ItemGoods> results = new List<ItemGoods>();
        foreach (var item in itemList)
        {
            if (item.classId == classId)
            {
                results.Add(item);
            }
        }
        return results;
    }

    /// <summary>
    /// Returns the first match in list order; with checkComplete true, incomplete items are skipped
    /// before the id is compared.
    /// </summary>
    public ItemGoods findItemGoods(string itemId, bool checkComplete = false)
    {
        foreach (var item in itemList)
        {
            if (checkComplete && !item.complete)
            {
                continue;
            }
            if (item.itemId == itemId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Every test must pass: same id and state, the exact complete flag, and a level within minLv
    /// to maxLv inclusive.
    /// </summary>
    public ItemGoods findItemAllInfo(string itemId, string state, int minLv, int maxLv, bool complete)
    {
        foreach (var item in itemList)
        {
            if (item.itemId == itemId && item.stateIndexName == state && item.complete == complete && item.uLevel >= minLv && item.uLevel <= maxLv)
            {
                return item;
            }
        }
        return null;
    }


    /// <summary>
    /// Like findItemGoods but also requires stateIndexName to equal state.
    /// </summary>
    public ItemGoods findItemGoodsWithState(string itemId, string state, bool checkComplete = false)
    {
        foreach (var item in itemList)
        {
            if (checkComplete && !item.complete)
            {
                continue;
            }
            if (item.itemId == itemId && item.stateIndexName == state)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the first item of the class without looking at completeness.
    /// </summary>
    public ItemGoods findItemGoodsByClass(int classId)
    {
        foreach (var item in itemList)
        {
            if (item.itemData.classId == classId)
            {
                return item;
            }
        }
        return null;
    }
    /// <summary>
    /// Level bounds are inclusive; isMade must match exactly, so false finds only items not made by
    /// the player.
    /// </summary>
    public ItemGoods findItemByMade(string itemId, int minLv, int maxLv, bool isMade)
    {
        foreach (var item in itemList)
        {
            if (item.itemId == itemId && item.isMade==isMade && item.uLevel >= minLv && item.uLevel <= maxLv)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Weight is recomputed before listeners run, so handlers see the updated weightRate.
    /// </summary>
    void _onAddItem(ItemGoods ig, double count=0)
    {
        _updateWeight();
        if(onAddItemEvent != null)
        {
            onAddItemEvent(ig, count);
        }
    }
    void _onRemoveItem(ItemGoods ig, double count=0)
    {
        _updateWeight();
        if (onRemoveItemEvent != null)
        {
            onRemoveItemEvent(ig,count);
        }
    }

//====================================================================================================
public ItemGoods create(string itemId, float durableRatio = 1, int chance = 100)
    {
        // Rolls Func.RandomNumberRange(1, 100) against chance: with chance 30 the item is made
        // only when the roll is at most 30. On success it calls create(ItemData), which can stack
        // onto a level 0 item, and then sets durability to 100 times durableRatio, so 0.5 gives
        // 50. An unknown id returns null without rolling.
        ItemData item;
        if (!ItemFactory.instance.itemDict.TryGetValue(itemId, out item)) return null;

        if (Func.RandomNumberRange(1, 100) <= chance)
        {
            var ig = create(item);
            if (ig != null) ig.durability = 100 * durableRatio;
            return ig;
        }
        return null;
    }

    /// <summary>
    /// Returns null when the id is not in the ItemFactory data.
    /// </summary>
    public ItemGoods create(string itemId,int lv,double durability,double lifeTime,double usageRate)
    {
        ItemData item;
        if (!ItemFactory.instance.itemDict.TryGetValue(itemId, out item)) return null;

        // A stackable item of the same id and level absorbs the new amount: a stack at 250 given
        // 100 becomes 350, and listeners get 100 as the count.
        foreach (ItemGoods ig in itemList)
        {
            if(ig.itemId == itemId && ig.itemData.canStack && ig.uLevel == lv)
            {
                ig.durability += durability;
                _onAddItem(ig, durability);
                return ig;
            }
        }

        // No stack matched, so a new item is made through create(ItemData) and then given its
        // level, durability, life time and usage values by set.
        var newItem = create(item);
        if(newItem != null)
        {
            newItem.set(lv, durability, lifeTime, usageRate);
        }
        return newItem;
    }

    /// <summary>
    /// Makes a copy of clone in this pack; give and swap use it to move or duplicate an item into a
    /// target.
    /// </summary>
    public ItemGoods create(ItemGoods clone)
    {
        foreach (ItemGoods item in itemList)
        {
            // Stacking depends on the clone's canStack and level; the clone's full durability is
            // added to the stack.
            if (item.itemId == clone.itemId && clone.itemData.canStack && item.uLevel == clone.uLevel)
            {
                double durability = clone.durability;
                item.durability += durability;
                _onAddItem(item, durability);
                return item;
            }
        }

        // Every new item comes from PrefabFactory part 50000 and is cast to ItemGoods; it is
        // parented under the owner without keeping world position.
        ItemGoods ig = PrefabFactory.instance.createPart(50000) as ItemGoods;
        ig.transform.SetParent(m_owner.transform,false);
        ig.ownerPack = this;
        ig.transform.localScale = Vector3.one;
        ig.partName = clone.partName;
        // Keeps nameList non-empty before init runs.
        if(ig.nameList.Count == 0)
        {
            ig.nameList.Add(string.Empty);
        }
        ig.init(clone);

        // Hooked before the item joins the list so its act and feature changes reach this pack;
        // every removal path unhooks these same two handlers.
        ig.onActChangedEvent += _onItemActChanged;
        ig.onFeatureChangedEvent += _onItemStateChanged;
        itemList.Add(ig);
        ig.gameObject.SetActive(false);
        // The item is deactivated before the owner hears of it, and the owner is told before pack
        // listeners and the weight refresh.
        m_owner.onAddItem(ig);
        _onAddItem(ig);

        return ig;
    }
    
    /// <summary>
    /// Builds an item at a given level; incomplete items are never stacked.
    /// </summary>
    public ItemGoods create(ItemData item, int lv, bool complete=true)
    {
        // Complete stackable items of the same id and level gain 100 durability, one unit of
        // quantity, rather than a new object.
        if(complete)
        {
            foreach (ItemGoods ig in itemList)
            {
                if (ig.itemId == item.id && item.canStack && ig.uLevel == lv)
                {
                    double durability = 100;
                    ig.durability += durability;
                    _onAddItem(ig, durability);
                    return ig;
                }
            }
        }


        ItemGoods newItem = PrefabFactory.instance.createPart(50000) as ItemGoods;
        newItem.transform.SetParent(m_owner.transform,false);
        newItem.ownerPack = this;
        newItem.transform.localScale = Vector3.one;
        newItem.partName = item.name;
        if(newItem.nameList.Count == 0)
        {
            newItem.nameList.Add(string.Empty);
        }
        newItem.init(item,lv,complete);

        newItem.onActChangedEvent += _onItemActChanged;
        newItem.onFeatureChangedEvent += _onItemStateChanged;
        itemList.Add(newItem);
        newItem.gameObject.SetActive(false);
        m_owner.onAddItem(newItem);
        _onAddItem(newItem);

        return newItem;
    }
    
    /// <summary>
    /// Used both for fresh items and for restoring saved ones; loadData carries the saved state
    /// into init.
    /// </summary>
    public ItemGoods create(ItemData item, ItemGoods.ItemSaveData loadData=null, bool complete=true)
    {
        // Stacking only applies to fresh, complete items and only onto level 0 stacks; a restored
        // item always gets its own object.
        if(loadData == null && complete)
        {
            foreach (ItemGoods ig in itemList)
            {
                if (ig.itemId == item.id && item.canStack && ig.uLevel == 0)
                {
                    double durability = 100;
                    ig.durability += durability;
                    _onAddItem(ig, durability);
                    return ig;
                }
            }
        }

        ItemGoods newItem = PrefabFactory.instance.createPart(50000) as ItemGoods;
        newItem.transform.SetParent(m_owner.transform,false);
        newItem.ownerPack = this;
        newItem.transform.localScale = Vector3.one;
        newItem.partName = item.name;
        if(newItem.nameList.Count == 0)
        {
            newItem.nameList.Add(string.Empty);
        }
        newItem.init(item, loadData, complete);

        newItem.onActChangedEvent += _onItemActChanged;
        newItem.onFeatureChangedEvent += _onItemStateChanged;
        itemList.Add(newItem);
        newItem.gameObject.SetActive(false);
        // The second argument tells the owner whether this add is a restore from save data.
        m_owner.onAddItem(newItem, loadData!=null);
        // Restored items refresh the weight but do not raise onAddItemEvent.
        if(loadData == null)
        {
            _onAddItem(newItem);
        }
        else
        {
            _updateWeight();
        }
        return newItem;
    }
    
    /// <summary>
    /// Removes only the first matching item; returns false when none is found.
    /// </summary>
    public bool destroyItem(string itemId, bool checkComplete=false)
    {
        ItemGoods ig = findItemGoods(itemId, checkComplete);
        if (ig == null)
        {
            return false;
        }

        // Removal order is unhook, drop from itemList, notify owner, then _onRemoveItem, so the
        // recomputed weight already excludes the item.
        ig.onActChangedEvent -= _onItemActChanged;
        ig.onFeatureChangedEvent -= _onItemStateChanged;
        itemList.Remove(ig);
        m_owner.onRemoveItem(ig);
        // Destroy comes last, after every listener has seen the item.
        _onRemoveItem(ig);
        UnityEngine.Object.Destroy(ig.gameObject);
        return true;
    }
    
    /// <summary>
    /// Items not in this pack are ignored, so calling this twice or on another pack's item does
    /// nothing.
    /// </summary>
    public void destroy(ItemGoods ig)
    {
        if (!itemList.Contains(ig))
        {
            return;
        }
        
        ig.onActChangedEvent -= _onItemActChanged;
        ig.onFeatureChangedEvent -= _onItemStateChanged;
        itemList.Remove(ig);
        m_owner.onRemoveItem(ig);
        _onRemoveItem(ig);
        UnityEngine.Object.Destroy(ig.gameObject);
    }

    /// <summary>
    /// Removes every item with the id, one removal notification per item.
    /// </summary>
    public void destroyAllItem(string itemId)
    {
        ItemGoods removeItem = null;
        // After RemoveAt(i) the next element shifts into slot i, so i is stepped back to visit it.
        for (int i = 0; i < itemList.Count; i++)
        {
            if(itemList[i].itemId == itemId)
            {
                removeItem = itemList[i];
                itemList.RemoveAt(i);
                removeItem.onActChangedEvent -= _onItemActChanged;
                removeItem.onFeatureChangedEvent -= _onItemStateChanged;
                m_owner.onRemoveItem(removeItem);
                _onRemoveItem(removeItem);
                UnityEngine.Object.Destroy(removeItem.gameObject);
                i--;
            }
        }
    }

    /// <summary>
    /// Moves the object itself to target with no stacking: it leaves this pack with the full
    /// removal notifications and then joins target with the full add notifications.
    /// </summary>
    void _swap(ItemGoods ig, GoodsPack target)
    {
        ig.onActChangedEvent -= _onItemActChanged;
        ig.onFeatureChangedEvent -= _onItemStateChanged;
        itemList.Remove(ig);
        m_owner.onRemoveItem(ig);
        _onRemoveItem(ig);

        // Unlike create, SetParent here keeps the world position.
        ig.transform.SetParent(target.m_owner.transform);
        ig.onActChangedEvent += target._onItemActChanged;
        // The feature handler is reattached to target, so state changes report to the new owner.
        ig.onFeatureChangedEvent += target._onItemStateChanged;
        ig.transform.localScale = Vector3.one;
        ig.ownerPack = target;
        target.itemList.Add(ig);
        target.m_owner.onAddItem(ig);
        target._onAddItem(ig);
    }

    /// <summary>
    /// Returns false without changes when target rejects the item's class. An innateCommodity item
    /// is copied into target and stays here; other items are moved through swap.
    /// </summary>
    public bool give(ItemGoods ig, GoodsPack target, double durability=0)
    {
        if(!target.checkGoodsClass(ig.itemData.classId))
        {
            return false;
        }

        if (ig.innateCommodity)
        {
            target.create(ig);
        }
        else
        {
            swap(ig, target, false, durability);
        }
        return true;
    }
    
    /// <summary>
    /// durability is the amount to move from a stack; 0 or any amount at least the item's
    /// durability moves all of it.
    /// </summary>
    public void swap(ItemGoods ig, GoodsPack target, bool onlySwap = false, double durability=0)
    {
        // Non-stackable or incomplete items, or an explicit onlySwap, move as whole objects.
        if (onlySwap || !ig.itemData.canStack || !ig.complete)
        {
            _swap(ig, target);
        }
        else
        {
            foreach (ItemGoods item in target.itemList)
            {
                if (item.itemId == ig.itemData.id && item.uLevel == ig.uLevel)
                {
                    // Example: ig at 300 with durability 100 keeps 200 and target gains 100; with
                    // 0 the whole 300 moves and ig is removed from this pack.
                    if (durability <= 0 || ig.durability <= durability)
                    {
                        durability = ig.durability;
                        ig.onActChangedEvent -= _onItemActChanged;
                        ig.onFeatureChangedEvent -= _onItemStateChanged;
                        itemList.Remove(ig);
                        m_owner.onRemoveItem(ig);
                        _onRemoveItem(ig);
                        UnityEngine.Object.Destroy(ig.gameObject);
                    }
                    else
                    {
                        // A partial move leaves ig in this pack with the remainder.
                        ig.durability -= durability;
                    }
                    // The merge is reported to target, which refreshes its weight.
                    item.durability += durability;
                    target._onAddItem(item, durability);
                    return;
                }
            }
            // No stack of the same id and level exists in target, so a new item is made there with
            // the same amount rule.
            if (durability <= 0 || ig.durability <= durability)
            {
                durability = ig.durability;
                ig.onActChangedEvent -= _onItemActChanged;
                ig.onFeatureChangedEvent -= _onItemStateChanged;
                itemList.Remove(ig);
                m_owner.onRemoveItem(ig);
                _onRemoveItem(ig);
                UnityEngine.Object.Destroy(ig.gameObject);
            }
            else
            {
                ig.durability -= durability;
            }
            // Unity defers Destroy to the end of the frame, so ig can still be copied here;
            // target.create cannot stack because the loop above found no match, and the moved
            // amount then replaces the copied durability.
            ItemGoods newItem = target.create(ig);
            newItem.durability = durability;
        }
    }
    /// <summary>
    /// Drops the item into the scene of target, or of this pack's owner when target is null, as a
    /// whole object.
    /// </summary>
    public void discard(ItemGoods ig, IGoodsPackOwner target=null)
    {
        if(target == null)
        {
            target = m_owner;
        }
        
        GameScene scene = target.locatedScene;
        Vector3 pos = new Vector3(0, 0.5f, 0);
        pos.z = -5;
        // The position is set relative to the current parent before the move; _swap then reparents
        // keeping world position.
        ig.transform.localPosition = pos;
        swap(ig, scene.goodsPack, true);
    }

    /// <summary>
    /// Sums item.weight over the whole list each time rather than adjusting by the changed item.
    /// </summary>
    void _updateWeight()
    {
        m_weight = 0;
        foreach (var item in itemList)
        {
            m_weight += item.weight;
        }
    }
    void _onItemActChanged(ItemGoods ig)
    {
        if(onItemActChangedEvent != null)
        {
            onItemActChangedEvent(ig);
        }
    }
    /// <summary>
    /// The owner is told before the pack's own listeners.
    /// </summary>
    void _onItemStateChanged(ItemGoods itemGoods, List<Feature> oldFeatures, List<Feature> newFeatures)
    {
        m_owner.onItemStateChanged(itemGoods, oldFeatures, newFeatures);
        if(onItemStateChangedEvent != null)
        {
            onItemStateChangedEvent(itemGoods, oldFeatures, newFeatures);
        }
    }
    
    /// <summary>
    /// True as soon as any item reports an action; false for an empty pack.
    /// </summary>
    public bool haveAction()
    {
        foreach (var item in itemList)
        {
            if(item.haveAction())
            {
                return true;
            }
        }
        return false;
    }
    
    public bool haveAction(string actId)
    {
        foreach (var item in itemList)
        {
            if(item.haveAction(actId))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Concatenates each item's actOptions in list order; duplicates are kept.
    /// </summary>
    public List<ActionOption> getActOpts()
    {
        List<ActionOption> actionOptions = new List<ActionOption>();
        foreach (var item in itemList)
        {
            actionOptions.AddRange(item.actOptions);
        }
        return actionOptions;
    }
    
    /// <summary>
    /// 游戏时间发生变化事件
    /// </summary>
    /// <param name="gameDeltaTime">逝去的时间(分钟)</param>
    public void onGameTimeUpdate(float gameDeltaTime)
    {
        // A rate of 0 returns at once, so no item time advances.
        if(freshKeepingRate == 0)
        {
            return;
        }

        // Iterating from the end keeps unvisited indexes valid if an item's update removes it from
        // itemList.
        for (int i = itemList.Count-1; i >= 0 ; i--)
        {
            // The multiplier is 1 / freshKeepingRate, except that rates below 0.0001, negatives
            // included, use 0.0001: a rate of 2 turns 10 minutes into 5, a rate of 0.5 into 20.
            float deltaTime = freshKeepingRate < 0.0001f ? 0.0001f : 1 / freshKeepingRate;
            itemList[i].onGameTimeUpdate(freshKeepingRate == 0 ? 0 : gameDeltaTime * deltaTime);
        }
    }
    
    /// <summary>
    /// The owner and onClearEvent run while itemList still holds the items; the list is then
    /// emptied without the per-item removal path.
    /// </summary>
    public void clear()
    {
        m_weight = 0;
        m_owner.onClearPack();
        if(onClearEvent != null)
        {
            onClearEvent();
        }
        itemList.Clear();
    }

    /// <summary>
    /// Tests only the first item with the id; from is inclusive and to is exclusive, so a rate of 1
    /// fails a range of 0.5 to 1.
    /// </summary>
    public bool itemDurableRateInRange(string itemId, double from, double to)
    {
        ItemGoods ig = findItemGoods(itemId);
        if(ig == null)
        {
            return false;
        }
        else
        {
            return ig.durabilityRate >= from && ig.durabilityRate < to;
        }
    } 
    /// <summary>
    /// True if any item of the class is in range, using the same half-open bounds.
    /// </summary>
    public bool itemDurableRateInRangeByClass(int classId, double from, double to)
    {
        List<ItemGoods> igList = findItemsByClass(classId);
        foreach (var ig in igList)
        {
            if(ig.durabilityRate >= from && ig.durabilityRate < to)
            {
                return true;
            }
        }
        return false;
    } 
    
    /// <summary>
    /// Same single-item, half-open test as itemDurableRateInRange, applied to usageRate.
    /// </summary>
    public bool itemUsageRateInRange(string itemId, double from, double to)
    {
        ItemGoods ig = findItemGoods(itemId);
        if(ig == null)
        {
            return false;
        }
        else
        {
            return ig.usageRate >= from && ig.usageRate < to;
        }
    } 
    public bool itemUsageRateInRangeByClass(int classId, double from, double to)
    {
        List<ItemGoods> igList = findItemsByClass(classId);
        foreach (var ig in igList)
        {
            if(ig.usageRate >= from && ig.usageRate < to)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// The life time tests check only the first item with the id and return false when it is
    /// absent.
    /// </summary>
    public bool itemLifeTimeGreaterEqual(string itemId, double val)
    {
        ItemGoods ig = findItemGoods(itemId);
        if(ig == null)
        {
            return false;
        }
        else
        {
            return ig.lifeTime >= val;
        }
    }   
    public bool itemLifeTimeLessEqual(string itemId, double val)
    {
        ItemGoods ig = findItemGoods(itemId);
        if(ig == null)
        {
            return false;
        }
        else
        {
            return ig.lifeTime <= val;
        }
    }
    
    /// <summary>
    /// True if any item of the class meets the bound; the by-class variants return false for an
    /// empty class.
    /// </summary>
    public bool itemLifeTimeGreaterEqualByClass(int classId, double val)
    {
        List<ItemGoods> igList = findItemsByClass(classId);
        foreach (var ig in igList)
        {
            if(ig.lifeTime >= val)
            {
                return true;
            }
        }
        return false;
    }   
    public bool itemLifeTimeLessEqualByClass(int classId, double val)
    {
        List<ItemGoods> igList = findItemsByClass(classId);
        foreach (var ig in igList)
        {
            if(ig.lifeTime <= val)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Logs a warning and returns null for an id not in the item data; otherwise restores through
    /// the loadData path of create.
    /// </summary>
    public ItemGoods load(ItemGoods.ItemSaveData sd)
    {
        var dict = ItemFactory.instance.itemDict;
        ItemData data;
        if (!dict.TryGetValue(sd.itemId, out data))
        {
            Debug.LogWarning("Not found ItemData data. ID:" + sd.itemId);
            return null;
        }
        return create(data, sd);
    }

    /// <summary>
    /// One ItemSaveData per item, in list order.
    /// </summary>
    public List<ItemGoods.ItemSaveData> createSaveData()
    {
        List<ItemGoods.ItemSaveData> list = new List<ItemGoods.ItemSaveData>();
        foreach (var item in itemList)
        {
            list.Add(new ItemGoods.ItemSaveData(item));
        }
        return list;
    }
    
    /// <summary>
    /// Layout is an Int32 count followed by that many ItemSaveData records, which binary_load reads
    /// back in the same order.
    /// </summary>
    public void binary_save(BinaryWriter bw)
    {
        bw.Write(itemList.Count);
        foreach (var item in itemList)
        {
            ItemGoods.ItemSaveData id = new ItemGoods.ItemSaveData(item);
            id.binary_save(bw);
        }        
    }
    
    /// <summary>
    /// Reads exactly count records, so the stream stays aligned for whatever is read after this
    /// pack.
    /// </summary>
    public void binary_load(BinaryReader br)
    {
        int count = br.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            ItemGoods.ItemSaveData sd= new ItemGoods.ItemSaveData();
            // binary_load returns the record that is used; the instance made above only serves to
            // call it.
            sd = sd.binary_load(br);
            ItemData data = ItemFactory.instance.getItemData(sd.itemId);
            // Records with unknown ids have already been read but are skipped without creating an
            // item.
            if(data != null)
            {
                create(data, sd);
            }
        }
    }
    
    /// <summary>
    /// Writes a goodsPack element whose num attribute gives the number of item children that
    /// follow.
    /// </summary>
    public void xml_save(XmlTextWriter xWriter)
    {
        xWriter.WriteStartElement("goodsPack");
        xWriter.WriteAttributeString("num", itemList.Count.ToString());
        for (int i = 0; i < itemList.Count; i++)
        {
            ItemGoods item = itemList[i];
            xWriter.WriteStartElement("item");
            ItemGoods.ItemSaveData id = new ItemGoods.ItemSaveData(item);
            id.xml_save(xWriter);
            xWriter.WriteEndElement();
        }
        xWriter.WriteEndElement();
    }
    
    /// <summary>
    /// The reader must sit before the goodsPack element; the first loop moves to it and reads num.
    /// </summary>
    public void xml_load(XmlReader xReader)
    {
        do
            xReader.Read();
        while (xReader.NodeType != XmlNodeType.Element);
        int num = Convert.ToInt32(xReader.GetAttribute("num"));
        var dict = ItemFactory.instance.itemDict;
        for (int i = 0; i < num; i++)
        {

            // Each pass moves to the next element, expected to be an item element carrying an id
            // attribute.
            do
                xReader.Read();
            while (xReader.NodeType != XmlNodeType.Element);
            string id = xReader.GetAttribute("id");
            // The dictionary indexer throws KeyNotFoundException for an unknown id, where
            // binary_load skips it.
            var data = dict[id];

            ItemGoods.ItemSaveData isd = new ItemGoods.ItemSaveData();
            isd.xml_load(xReader);
            ItemGoods ig = create(data, isd);
        }
    }
    
    public string titleName{
    get{
        return "道具";
    }
    }
    /// <summary>
    /// Wraps this pack in an index node labelled with titleName.
    /// </summary>
    public IndexNode<ILogicObject> createIndexNode()
    {
        return new IndexNode<ILogicObject>(titleName, this);
    }
    /// <summary>
    /// Returns the shared static tables, so every pack exposes the same entries.
    /// </summary>
    public Dictionary<string, ConditionData> conditionDict
    {
        get
        {
            return _condDict;
        }
    }

    public Dictionary<string, FunctionData> functionDict
    {
        get
        {
            return _funcDict;
        }
    }
}
