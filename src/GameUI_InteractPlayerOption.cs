using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's side of the interaction panel: the player's pack as an item list, with sell, put or
/// throw-away buttons by the goods on the other side (the target).
/// </summary>
public class GameUI_InteractPlayerOption : GameUI_InteractOption {

    public GameUI_ItemStore uiItemStore;

    public RectTransform objSubBtn_sell;
    public RectTransform objSubBtn_put;
    public RectTransform objSubBtn_trash;

    void Awake()
    {
        uiItemStore.onItemSelectEvent += _onItemSelect;
        uiItemStore.onItemSubBtnClickedEvent += _onSubBtnClicked;
        uiItemStore.onSetItemSubBtnEvent += _setItemSubBtn;
    }

    protected override bool _haveInteractEvent() {
        return (m_owner as Player).goodsPack.itemList.Count > 0;
    }

    protected override void _onReset(ICharacterUseable owner) {
        uiItemStore.clear();
        uiItemStore.init((owner as Player).goodsPack);
    }

    protected override void _onOpen() {
        uiItemStore.open();
    }

    protected override void _onClose() {
        // The player's list is kept; only the goods options clear theirs on close.
        uiItemStore.close();
    }

    protected override void _onInteract(GameUI_InteractOption target) {
        uiItemStore.updateItemsSubBtn();
    }

    protected override void _onRestoration() {
        uiItemStore.restoration();
    }

    private void _onItemSelect(GameUI_InteractItemOption itemOpt) {
        _onChildClicked(this);
    }

    private void _onSubBtnClicked(GameUI_InteractItemOption itemOpt) {
        var goodsOpt = m_target as GameUI_InteractGoodsOption;
        if (goodsOpt == null) {
            itemOpt.setSubBtn(null);
            return;
        }
        var goods = goodsOpt.owner as Goods;
        var player = m_owner as Player;
        switch (goods.storeType) {
        case Goods.StoreType.Shop:
        case Goods.StoreType.SellShop:
            // 卖出物品
            player.money += GameWorldManager.instance.getItemSellCost(itemOpt.item);
            player.giveItem(itemOpt.item, goods.goodsPack, false);
            break;
        case Goods.StoreType.Storage:
            // The cabinet takes only its classes; a refused item loses its button.
            if (!player.giveItem(itemOpt.item, goods.goodsPack)) {
                itemOpt.setSubBtn(null);
                return;
            }
            break;
        case Goods.StoreType.Trash:
            player.giveItem(itemOpt.item, goods.goodsPack, false);
            break;
        }

        // 更新物品界面
        goodsOpt.uiItemStore.updateAllItemInfo();
    }

    private void _setItemSubBtn(GameUI_InteractItemOption itemOpt) {
        var goodsOpt = m_target as GameUI_InteractGoodsOption;
        if (goodsOpt == null) {
            itemOpt.setSubBtn(null);
            return;
        }
        var goods = goodsOpt.owner as Goods;
        if (goods.storeType == Goods.StoreType.Shop || goods.storeType == Goods.StoreType.SellShop) {
            var newSubBtn = Instantiate(objSubBtn_sell);
            newSubBtn.FindChild("Money").GetComponent<Text>().text = GameWorldManager.instance.getItemSellCost(itemOpt.item).ToString();
            itemOpt.setSubBtn(newSubBtn);
        }
        // Storage gets put buttons while its item tab is open; the goods side refreshes them on a tab switch.
        else if (goods.storeType == Goods.StoreType.Storage && goods.packStoreEnabled &&
            goodsOpt.state == GameUI_InteractGoodsOption.State.Storage) {
            itemOpt.setSubBtn(Instantiate(objSubBtn_put));
        }
        else if (goods.storeType == Goods.StoreType.Trash) {
            itemOpt.setSubBtn(Instantiate(objSubBtn_trash));
        }
        else {
            itemOpt.setSubBtn(null);
        }
    }
}
