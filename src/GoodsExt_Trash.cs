/*
 * Runs a trash bin. Its contents are regenerated once per game day, with a small chance of adding
 * one random item. Characters can throw things in, and a seek action lets the user search the bin
 * on a repeating timer. The daily refresh and the search ticks both run from the game time update:
 * _onActStart records the seeking user and _onActEnded clears it. NPCs and the player share the
 * pick odds of _tryGetItemFromTrash, but only the player gets spoken feedback.
 */
using UnityEngine;

// 垃圾桶控制器脚本

public class GoodsExt_Trash : GoodsExt_Base
{
    /// <summary>
    /// Game seconds between search attempts while a seek action runs.
    /// </summary>
    private const float seekTime = 360;

    private float m_seekTimer;
    /// <summary>
    /// The character currently seeking. There is only one at a time, and a new SeekTrash start
    /// replaces it.
    /// </summary>
    private Character m_user;
    private float m_updateTimer;

    protected override void _onInit()
    {
        //--添加动作部件
        _addAction(SpecialActId.Trash, 99);
        _addAction(SpecialActId.SeekTrash, 0);
        var gt = GameWorldManager.instance.gameTime;
        // Seconds until the daily refresh time. At 07:30 this is 18000 - 25200 - 1800 = -9000,
        // which adding a day wraps to 77400.
        m_updateTimer = (18000 - gt.hour*3600 - gt.minute*60);
        if (m_updateTimer < 0) m_updateTimer += 24*3600;
        // When loading a save, the stored contents are kept.
        if (MainGame.instance.isLoadSaveData == false)
        {
            _updateItemList();
        }
    }

    protected override void _onGameTimeUpdate(float gameDeltaTime)
    {
        if (m_updateTimer <= 0)
        {
            if (m_goods.userList.Contains(GameWorld.Player) == false)
            {
                _updateItemList();
                // Adding a full day rather than assigning it keeps any overshoot, so the next refresh
                // comes at 05:00 the following game day. A refresh put off by the player's presence simply
                // waits.
                m_updateTimer += 24*3600;
            }
        }
        else
        {
            m_updateTimer -= gameDeltaTime;
        }
        // Searching ticks only while a seeker is set and its timer is positive; _onActEnded zeroes
        // the timer, which stops the ticking. After each attempt the timer restarts at seekTime.
        if (m_user != null && m_seekTimer > 0)
        {
            m_seekTimer -= gameDeltaTime;
            if (m_seekTimer <= 0)
            {
                m_seekTimer = seekTime;

                if (m_user is Player)
                {
                    _onPlayerSeekTrash(m_user as Player);
                }
                else
                {
                    _onNpcSeekTrash(m_user);
                }
            }
        }
    }

    protected override void _onActStart(Action act, Character user)
    {
        GameWorldManager.instance.system.speedUpLock = false;
        if (act.data.ActionId == SpecialActId.Trash)
        {
            if (user is Player)
            {
                _onPlayerTrash(user as Player);
            }
            else
            {
                _onNpcTrash(user);
            }
        }

        else if (act.data.ActionId == SpecialActId.SeekTrash)
        {
            m_user = user;
            // The first attempt comes seekTime game seconds after the action starts.
            m_seekTimer = seekTime;
        }
    }

    protected override void _onActDoing(Action act, Character user)
    {
        // Every doing tick of any action on this bin lowers the player's Clean value by 10, with
        // no action id check.
        if (user is Player)
        {
            (user as Player).info.Clean.value -= 10;
        }
    }

    protected override void _onActEnded(Action act, Character user)
    {
        // Ending another character's action leaves the current seeker untouched.
        if (user != m_user) return;
        m_user = null;
        m_seekTimer = 0;
    }

    /// <summary>
    /// Clears the bin, then adds at most one item. The two listed part ids get a 24 in 100 chance
    /// and all other goods 12 in 100, since Random.Range with ints yields 0 to 99.
    /// </summary>
    private void _updateItemList()
    {
        m_goods.goodsPack.clear();
        if (m_goods.partId == 21091 || m_goods.partId == 21092)
        {
            if (Random.Range(0, 100) < 24)
            {
                _randomAddItem();
            }
        }
        else if (Random.Range(0, 100) < 12)
        {
            _randomAddItem();
        }
    }

    private void _randomAddItem()
    {
        //--随机在仓库类型中生成一个物品
        var itemList = (m_goods.itemInitList.Count > 0)
            ? getTblItemsWithInitData(m_goods.itemInitList)
            : getTblItemsWithClass(m_goods.goodsPack.storeClassList);
        if (itemList.Count == 0)
        {
            return;
        }

        var entry = itemList[Func.RandomNumberRange(0, itemList.Count - 1)];
        var item = m_goods.goodsPack.create(entry.data, null, true);
        double dur = -1;
        double lifeTime = -1;
        
        if (item.itemData.durable)
        {
            dur = Func.RandomNumberRange(10, 60);
        }
        // A class 1 item with a lifetime gets 300 minus 0 to 1500, so from 300 down to -1200,
        // regardless of its full lifetime. Other perishable items keep 10 to 60 percent of theirs.
        if (item.itemData.classId == 1)
        {
            if (item.itemData.lifeTime > 0)
            {
                lifeTime = 300 - Func.RandomNumberRange(0, 1500);
            }
        }
        else if (item.itemData.lifeTime > 0)
        {
            lifeTime = Func.RandomNumberRange(0.1f, 0.6f)*item.itemData.lifeTime;
        }
        // The level is never 0. The second array has one number per level.
        var lv = Func.Random(new[] {-10, -9, -8, -7, -6, -5, -4, -3, -2, -1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10},
            new[] {3, 3, 3, 4, 4, 5, 6, 7, 8, 7, 6, 6, 5, 4, 4, 3, 3, 2, 2, 1}
            );
        item.set(lv, dur, lifeTime, -1);
    }

    private void _onPlayerTrash(Player user)
    {
    }

    /// <summary>
    /// An NPC holding items moves one random item of its own into the bin. An NPC with an empty
    /// pack either, on one roll outcome, adds a random item to the bin, or has its action forcibly
    /// stopped.
    /// </summary>
    private void _onNpcTrash(Character user)
    {
        var n = user.goodsPack.itemList.Count;
        if (n > 0)
        {
            user.goodsPack.swap(user.goodsPack.itemList[Func.RandomNumberRange(0, n - 1)], m_goods.goodsPack);
        }
        else
        {
            if (Func.RandomNumberRange(0, 4) == 1)
            {
                _randomAddItem();
            }
            else
            {
                user.actController.stopAction(ActionController.ActionEndType.Compel, true);
            }
        }
    }

    /// <summary>
    /// Every search attempt ends all of the player's actions, whether the bin is empty, an item is
    /// found or nothing turns up, so the player gets one attempt per seek action.
    /// </summary>
    private void _onPlayerSeekTrash(Player user)
    {
        if (m_goods.goodsPack.itemList.Count == 0)
        {
            user.say("翻遍了,应该没什么能用的东西了");
            user.cancelAllAct();
            return;
        }
        var item = _tryGetItemFromTrash();
        if (item != null)
        {
            user.say("嘿嘿~找到了" + item.uName);
            m_goods.goodsPack.swap(item, user.goodsPack);
            user.cancelAllAct();
        }
        else
        {
            user.say("呼呼~好累,里面好像还有个东西没翻出来");
            user.cancelAllAct();
        }
    }

    /// <summary>
    /// NPC searches are silent and repeat on the timer until their action ends.
    /// </summary>
    private void _onNpcSeekTrash(Character user)
    {
        if (m_goods.goodsPack.itemList.Count == 0)
        {
            return;
        }
        var item = _tryGetItemFromTrash();
        if (item != null)
        {
            m_goods.goodsPack.swap(item, user.goodsPack);
        }
    }

    /// <summary>
    /// Walks the items in order with a falling threshold: a roll below 40 for the first item, then
    /// 20, 10, 5, 2 and 1. After the sixth failure p becomes 0 and the search returns null, so
    /// later items are never tried.
    /// </summary>
    private ItemGoods _tryGetItemFromTrash()
    {
        int p = 40;
        foreach (var item in m_goods.goodsPack.itemList)
        {
            if (Func.RandomNumberRange(0, 99) < p)
            {
                return item;
            }
            p /= 2;
            if (p < 1)
            {
                return null;
            }
        }
        return null;
    }
}
