/*
 * Shop goods that registers Buy and Manage actions and turns off pack actions. Starting a Manage
 * action moves the user into the special place. Ending it notifies users that the actions changed.
 */
using UnityEngine;

// 普通可出售物件控制器脚本

public class GoodsExt_Shop : GoodsExt_Base
{
    protected override void _onInit()
    {
        //--添加动作部件
        _addAction(SpecialActId.Buy, 99);
        _addAction(SpecialActId.Manage, 0);
        m_goods.packActionEnabled = false;
    }

    protected override void _onActStart(Action act, Character user)
    {
        // Cleared on every action start, including ids this shop does not handle.
        GameWorldManager.instance.system.speedUpLock = false;

        if (act.data.ActionId == SpecialActId.Buy)
        {
            if (user is Player)
            {
            }
        }

        else if (act.data.ActionId == SpecialActId.Manage)
        {
            _moveToSpecialPlace(user);
        }

        else if (act.data.ActionId == SpecialActId.Sell)
        {
            if (user is Player)
            {
            }
        }
    }

    protected override void _onActEnded(Action act, Character user)
    {
        if (act.data.ActionId == SpecialActId.Manage)
        {
            m_goods.notifyUserOnActUpdated();
        }
    }
}
