/*
 * Death-screen aside that fills a cause line from the player's needs and buffs, and the player's
 * age, before the curtains play.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameAsideDeath : GameAside {
    public Text cause;
    public Text age;
    protected override void _onStart()
    {
        // Causes are joined with ", ": hungry and unclean gives "饥饿, 肮脏"; if no condition matches,
        // the text stays empty.
        cause.text = string.Empty;
        Player player = GameWorld.Player;
        if(player.info.Hunger.grade <= (int)HungerLevel.Hungry)
        {
            cause.text += "饥饿";
        }
        if(player.info.Sleep.grade <= 2d)
        {
            if (cause.text != string.Empty)
                cause.text += ", ";
            cause.text += "疲劳";
        }
        if(player.info.Clean.grade <= (int)CleanLevel.Unclean)
        {
            if (cause.text != string.Empty)
                cause.text += ", ";
            cause.text += "肮脏";
        }
        if(player.buffController.findBuff("绝症") != null)
        {
            if (cause.text != string.Empty)
                cause.text += ", ";
            cause.text += "绝症";
        }
        age.text = player.info.Age.value.ToString() + " 岁";
    }
    // 设置描述
    public void setCause(string cause) { this.cause.text = cause; }
}
