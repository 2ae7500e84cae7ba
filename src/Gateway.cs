/*
 * A goods object through which non-player characters leave the current scene, since enter refuses
 * players. Start gives it one user place and a leave-scene action option. bookPlace stops the
 * user's action and queues the user in the wait place. When the action starts, an NPC leaves for a
 * scene whose id is derived from the action id, and any other user has its action stopped. When
 * the action ends for a player, the map moves by the same derived id.
 */
using UnityEngine;
using System.IO;
using System;

/////////////////////////////////
//传送门(结尾)
/////////////////////////////////

public class Gateway : Goods
{
    public bool isRight = true;

    public Gateway()
    {
        m_type = Type.GATEWAY;
        
        partId = -1;
    }

	// Use this for initialization
	void Start () {
        SpriteRenderer comp = GetComponent<SpriteRenderer>();
        
        // Adds a place only when none exists yet, and links it back to this gateway.
        if (userPlaceList.Count == 0) {
            userPlaceList.Add(new UserPlace());

            userPlaceList[0].goods = this;
        }
        m_actOptionList.Add(new ActionOption(((int)ActionId.LeaveScene).ToString(), this, this, new ActPart(((int)ActionId.LeaveScene).ToString(), 0, false, String.Empty, String.Empty, String.Empty, 0)));
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public override Vector3 bookPlace(Character user, bool special = false)
    {
        user.actController.stopAction(ActionController.ActionEndType.ActEnd, true);
        // The Contains check keeps a user from being booked twice. The returned position is the
        // gateway's own, not the wait place's.
        if (!m_wiatPlace.bookList.Contains(user))
        {
            m_wiatPlace.bookList.Add(user);
        }
        user.targetPlace = m_wiatPlace;
        
        return transform.position;
    }

    public override bool enter(Character user, bool skipAnim = false)
    {
        //player无视传送门,只有npc和怪物会被传送
        if (user is Player)
        {
            return false;
        }

        // Booking is cancelled before the scene-change check, so a refused user is still unbooked.
        user.cancelBook();
        if (!user.canChangeScene)
        {
            user.say_system("还不能离开这里...");
            return false;
        }

        user.currentEnterGoods = this;
        user.onEnterGoods(this);
        return true;
    }

    public override void leave(Character user)
    {
        user.onLeaveGoods(this);
        user.currentEnterGoods = null;
    }

    public override void onActionStart(Character user, Action act)
    {
        if (user is Npc)//npc是从传送门离开的
        {
            user.currentEnterGoods = null;
            // The scene id is the action id minus GameScene.actIdFlag; for example, an action id
            // of actIdFlag + 3 looks up scene 3.
            user.leaveScene(GameWorldManager.instance.sceneManager.findScene(act.data.ActionId - GameScene.actIdFlag));
        }
        else
        {
            user.actController.stopAction(ActionController.ActionEndType.ActEnd, true);
        }
    }

    public override void onActionEnd(Character user, Action act, ActionController.ActionEndType endType)
    {
        if (user is Player)//player是从传送门离开的
        {
            GameMap.instance.move(act.data.ActionId - GameScene.actIdFlag, true);
        }
    }
    
	#region override
    override protected void _onLoad(BinaryReader reader)
    {
        // isRight is the only persisted value, and it must stay in step with _onSave.
        isRight = reader.ReadBoolean();
    }

    override protected void _onSave(BinaryWriter writer)
    {
        writer.Write(isRight);
    }
	#endregion
}
