/*
 * Fills the formula detail panel from one ItemFormulaData: a widget per required skill, a numbered
 * group per main and sub consumed-item slot, and a result area. set only adds children, so callers
 * clear first; clear empties the title and all four containers. For a make formula the result area
 * shows the produced item, or a single placeholder when several results are possible. Otherwise it
 * shows the item being changed, with its state.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GameItemFormulaViewFormulaOptionUI : MonoBehaviour {

    /// <summary>
    /// The skill info.
    /// </summary>
    public GameItemMakeSkillInfoUI objSkillInfo;

    /// <summary>
    /// The item info group.
    /// </summary>
    public GameItemFormulaViewItemGroupUI objItemInfoGroup;

    /// <summary>
    /// The item info.
    /// </summary>
    public GameItemFormulaViewItemBtnUI objItemInfo;

    /// <summary>
    /// The group.
    /// </summary>
    public RectTransform uiSkillGroup;
    /// <summary>
    /// The main item group.
    /// </summary>
    public RectTransform uiMainItemGroup;
    /// <summary>
    /// The sub item group.
    /// </summary>
    public RectTransform uiSubItemGroup;
    /// <summary>
    /// The result item group.
    /// </summary>
    public RectTransform uiResultItemGroup;

    /// <summary>
    /// The result type.
    /// </summary>
    public Text uiResultTitle;

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void clear() 
    {
        uiResultTitle.text = string.Empty;

        Func.clearChildren( uiSkillGroup.gameObject );
        Func.clearChildren( uiMainItemGroup.gameObject );
        Func.clearChildren( uiSubItemGroup.gameObject );
        Func.clearChildren( uiResultItemGroup.gameObject );
    }

    /// <summary>
    /// set Option the specified data.
    /// </summary>
    /// <param name="data">Data.</param>
    public void set( ItemFormulaData data ) 
    {
        foreach( var i in data.skillInfoList ) 
        {
            var skItem = Instantiate( objSkillInfo ) as GameItemMakeSkillInfoUI;
            skItem.set( i.skillName , i.skillLevel );
            skItem.transform.SetParent( uiSkillGroup , false );
        }

        // The label is a fixed prefix plus a running number, counted from 1 for main items and
        // again from 1 for sub items.
        int rn = 1;
        foreach( var i in data.mainConsumeItemList ) 
        {
            var main = Instantiate( objItemInfoGroup ) as GameItemFormulaViewItemGroupUI;
            // Each slot's Values are the alternative items for that slot, and the group widget
            // lays them out with or-markers.
            main.set( "物品" + (rn++) , i.Values );
            main.transform.SetParent( uiMainItemGroup , false );
        }

        rn = 1;
        foreach( var i in data.subConsumeItemList ) 
        {
            var sub = Instantiate( objItemInfoGroup ) as GameItemFormulaViewItemGroupUI;
            sub.set( "物品" + (rn++) , i.Values );
            sub.transform.SetParent( uiSubItemGroup , false );
        }

        if ( data.makeType == ItemFormulaData.MakeType.Make ) 
        {
            uiResultTitle.text = ("产出物品");
            // Two or more possible results show one placeholder entry with no icon. Exactly one
            // result is added by the loop, which then breaks. With none, the area stays empty.
            if ( data.resultList_Item.Count > 1 ) 
            {
                var rsInfo = Instantiate( objItemInfo ) as GameItemFormulaViewItemBtnUI;
                rsInfo.set( "???" , null , false );
                rsInfo.transform.SetParent( uiResultItemGroup , false );
            }
            else 
            {
                foreach ( var i in data.resultList_Item ) 
                {
                    _addItemInfoUI( uiResultItemGroup , i.itemId );
                    break;
                }
            }
        }
        else 
        {
            uiResultTitle.text = ("操作对象");
            // Revise formulas show the target item with its state appended in parentheses.
            _addItemInfoUI( uiResultItemGroup , data.resultList_reviseInfo.itemId , data.resultList_reviseInfo.state );
        }
    }

    /// <summary>
    /// Adds the item info.
    /// </summary>
    /// <param name="group">Group.</param>
    /// <param name="itemId">Item identifier.</param>
    /// <param name="itemState">Item state.</param>
    private void _addItemInfoUI( RectTransform group , string itemId , string itemState = "" ) 
    {
        var fac = ItemFactory.instance;
        var dat = fac.getItemData( itemId );
        // An unknown item id adds nothing here and, unlike the group widget, writes no warning.
        if ( dat != null ) 
        {
            var rsInfo = Instantiate( objItemInfo ) as GameItemFormulaViewItemBtnUI;
            var sprite = PrefabFactory.instance.getSprite(DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + dat.id);

            // An empty state leaves the name unchanged, while state "x" on an item named "Ore"
            // gives "Ore(x)".
            rsInfo.set( dat.name + (itemState == string.Empty ? string.Empty : ("(" + itemState + ")")) , sprite , false );
            rsInfo.transform.SetParent( group , false );
        }
    }

}
