/*
 * Storage goods that offers only a Tidy action. Starting any action clears the speed-up lock, and
 * only Tidy gets past the id check.
 */
using UnityEngine;

// 物件存储物品控制器脚本

public class GoodsExt_Storage : GoodsExt_Base
{
    protected override void _onInit()
    {
        _addAction(SpecialActId.Tidy, 99);
    }

    protected override void _onActStart(Action act, Character user)
    {
        GameWorldManager.instance.system.speedUpLock = false;
        if (act.data.ActionId != SpecialActId.Tidy)
        {
            return;
        }
        if (user is Player)
        {
        }
    }

    protected override void _onActEnded(Action act, Character user)
    {
    }
}
