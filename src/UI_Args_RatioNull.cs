/*
 * Optional value whose desc adds "%", so an empty field reads "-1%".
 */
using UnityEngine;
using GameLogic;
using UnityEngine.UI;

public class UI_Args_RatioNull : UI_Args_ValueNull {
    public override string desc {
        get {
            return base.desc + "%";
        }
    }
}
