using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holder of a GoodsPack (a character, goods or a scene): the pack parents its items under the
/// owner's transform and tells the owner of every change.
/// </summary>
public interface IGoodsPackOwner
{
    Transform transform { get; }
    GameScene locatedScene { get; }

    void onAddItem(ItemGoods ig, bool isLoadData = false);
    void onRemoveItem(ItemGoods ig);
    void onItemStateChanged(ItemGoods ig, List<Feature> oldFeatures, List<Feature> newFeatures);
    void onClearPack();
}
