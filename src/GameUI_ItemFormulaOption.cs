using UnityEngine;

/// <summary>
/// One recipe row of GameUI_ItemFormulaStore: the formula row of GameItemFormulaUI plus a click
/// event.
/// </summary>
public class GameUI_ItemFormulaOption : GameItemFormulaUI {

    public delegate void onClickedDel(GameUI_ItemFormulaOption formulaOpt);
    public event onClickedDel onClickedEvent;

    public void onClicked()
    {
        if (onClickedEvent != null) {
            onClickedEvent(this);
        }
    }
}
