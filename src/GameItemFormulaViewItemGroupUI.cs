/*
 * Shows one consumed-item slot: a title and one entry per alternative item, each with its icon and
 * optional state. set clears the previous entries immediately and then rebuilds them from the
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


public class GameItemFormulaViewItemGroupUI : MonoBehaviour 
{

    /// <summary>
    /// The item info.
    /// </summary>
    public GameItemFormulaViewItemBtnUI objItemInfo;

    /// <summary>
    /// The title.
    /// </summary>
    public Text uiTextTitle;

    /// <summary>
    /// The item group.
    /// </summary>
    public RectTransform uiItemGroup;

    public void clear()
    {
        uiTextTitle.text = string.Empty;
        Func.clearChildrenImmediate( uiItemGroup.gameObject );
    }

    /// <summary>
    /// set the specified title.
    /// </summary>
    /// <param name="title">Title.</param>
    public void set( string title , IEnumerable<ItemFormulaData.ConsumeItemInfo> list ) 
    {
        clear();

        uiTextTitle.text = title;
        var fac = ItemFactory.instance;
        bool isFirst = true;

        // More than three alternatives switch the grid to a fixed count of three rows; with three
        // or fewer, the grid's current constraint is left as it is.
        if ( list.Count() > 3 ) 
        {
            var gridGroup = uiItemGroup.GetComponent<GridLayoutGroup>();
            gridGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            gridGroup.constraintCount = 3;
        }

        foreach ( var i in list ) 
        {
            var dat = fac.getItemData( i.itemId );
            if ( dat != null ) 
            {
                var rsInfo = Instantiate( objItemInfo ) as GameItemFormulaViewItemBtnUI;
                var sprite = PrefabFactory.instance.getSprite( DataPathManager.resPrefabLoadPath + "Sprites/ItemIcon/" + dat.id);
                // Every entry after the first shows the or-marker, so alternatives A, B and C
                // display as A, then B and C each with the marker.
                rsInfo.set( dat.name + (i.state == string.Empty ? string.Empty : ("(" + i.state + ")")) , sprite , isFirst == false );
                rsInfo.transform.SetParent( uiItemGroup , false );
            }
            else 
            {
                Debug.LogWarning( "Not found ItemData! ID:" + i.itemId );
            }

            // The flag clears after the first list entry even if that item's data was missing, so
            // the first entry actually shown then also carries the marker.
            if ( isFirst )
            {
                isFirst = false;
            }
        }
    }
}
