using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A main button of the item action frame (take, buy), with a Text showing its amount or price.
/// </summary>
public class GameUI_ItemMainBtn : MonoBehaviour {
    public Text value;
}
