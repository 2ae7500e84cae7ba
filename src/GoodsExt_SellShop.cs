/*
 * Runs a shop whose stock regenerates from randomly sellable items. A restock first fills a queue
 * of CreateEntry records. The game time update then creates them one at a time, waiting 20 updates
 * between items, so a restock spreads over many frames. Restocks run on a timer of a random number
 * of game hours. The timer and the queue both pause while the player owns the special place, and a
 * due restock also waits while the player is a user.
 */
using UnityEngine;
using System.Collections.Generic;

// 普通可出售物件控制器脚本

public class GoodsExt_SellShop : GoodsExt_Base
{
    /// <summary>
    /// Deferred item creation. It holds the values chosen in _buildSellItemList and the target pack
    /// until create runs.
    /// </summary>
    struct CreateEntry
    {
        public ItemData data;
        public int level;
        public double durability;
        public double lifeTime;
        GoodsPack m_pack;

        public CreateEntry(ItemData data, int lv, GoodsPack pack, double dur, double lifeTime)
        {
            this.data = data;
            this.level = lv;
            this.durability = dur;
            this.lifeTime = lifeTime;
            m_pack = pack;
        }

        /// <summary>
        /// Creates the item in the pack, then applies level, durability and lifetime. -1 is what
        /// _buildSellItemList passes for an item with no durability or no lifetime.
        /// </summary>
        public void create()
        {
            var item = m_pack.create(data, null, true);
            item.@set(level, durability, lifeTime, -1);
        }
    }

    private float m_itemListUpdateTimer;
    /// <summary>
    /// Update ticks to wait before the next queued item is created. At 0 the next entry may be
    /// created.
    /// </summary>
    private int m_createFlagCount;
    private Queue<CreateEntry> m_createQueue = new Queue<CreateEntry>();

    protected override void _onInit()
    {
        //--添加动作部件
        _addAction(SpecialActId.BuyAndSell, 99);
        _addAction(SpecialActId.Manage, 0);
        //--建立物品列表
        if (!MainGame.instance.isLoadSaveData)
        {
            _buildSellItemList(m_goods.goodsPack);
        }
        //--刷新时间
        m_goods.goodsPack.weightLimit = 0;
        // Sets the first restock 2 to 8 game hours away, counted in seconds; a roll of 3 gives
        // 10800.
        m_itemListUpdateTimer = Func.RandomNumberRange(2, 8)*3600;
        m_goods.packActionEnabled = false;
    }

    protected override void _onGameTimeUpdate(float gameDeltaTime)
    {
        var player = GameWorld.Player;
        // When the special place's userId equals the player's cId, both the restock timer and the
        // creation queue are frozen.
        if (m_goods.speciaPlace.userId != player.cId)
        {
            // Once the timer runs out, the restock waits until the player is not among the users.
            // Meanwhile the timer stays at or below zero, so this check repeats every update and
            // the queue does not drain.
            if (m_itemListUpdateTimer <= 0)
            {
                if (m_goods.userList.Contains(GameWorld.Player) == false)
                {
                    _buildSellItemList(m_goods.goodsPack);
                    m_itemListUpdateTimer = Func.RandomNumberRange(4, 12)*3600;
                }
            }
            else
            {
                m_itemListUpdateTimer -= gameDeltaTime;
                // Counts down by one per update, whatever gameDeltaTime is. At 0 the next queued
                // entry is created and the countdown resets to 20.
                if (m_createFlagCount > 0)
                {
                    m_createFlagCount -= 1;
                }

                if (m_createFlagCount == 0 && m_createQueue.Count > 0)
                {
                    m_createQueue.Dequeue().create();
                    m_createFlagCount = 20;
                }
            }
        }
    }

    protected override void _onActStart(Action act, Character user)
    {
        GameWorldManager.instance.system.speedUpLock = false;

        if (act.data.ActionId == SpecialActId.BuyAndSell)
        {
            if (user is Player)
            {
            }
        }

        else if (act.data.ActionId == SpecialActId.Manage)
        {
            _moveToSpecialPlace(user);
        }
    }

    protected override void _onActEnded(Action act, Character user)
    {
        if (act.data.ActionId == SpecialActId.Manage)
        {
            m_goods.notifyUserOnActUpdated();
        }
    }

    /// <summary>
    /// Empties the pack and any pending queue, then picks 6 to 16 entries from the items marked
    /// canRandomSell; the same item can be picked more than once. The countdown is set to 20, so
    /// the first item appears about 20 updates later.
    /// </summary>
    private void _buildSellItemList(GoodsPack pack)
    {
        pack.clear();
        m_createQueue.Clear();
        m_createFlagCount = 20;
        var itemList = new List<ItemGoods.ItemLevelData>();
        foreach (var itemData in ItemFactory.instance.itemDict.Values)
        {
            if (itemData.canRandomSell)
            {
                itemList.Add(new ItemGoods.ItemLevelData(itemData, 0));
            }
        }

        if (itemList.Count > 0)
        {
            var n = Func.RandomNumberRange(6, 16);
            for (int i = 0; i < n; ++i)
            {
                var entry = Func.Random(itemList.ToArray());

                if (!entry.data.noLevel)
                {
                    // Items that have levels get one of these levels, never 0. The second array
                    // pairs one number with each level.
                    entry.level = Func.Random(
                        new[] {-5, -4, -3, -2, -1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10},
                        new[] {1, 2, 3, 4, 5, 7, 7, 7, 7, 6, 5, 4, 3, 3, 2}
                        );
                }
                double dur = -1;
                double lt = -1;
                if (entry.data.durable)
                {
                    // Durable items start with 10 to 100 durability; all others pass -1.
                    dur = Func.RandomNumberRange(10, 100);
                }
                if (entry.data.lifeTime > 0)
                {
                    // Perishable items keep a quarter to all of their full lifetime: a lifeTime of
                    // 100 gives 25 to 100.
                    lt = Func.RandomNumberRange(0.25f, 1.0f)*entry.data.lifeTime;
                }
                m_createQueue.Enqueue(new CreateEntry(entry.data, entry.level, pack, dur, lt));
            }
        }
    }
}
