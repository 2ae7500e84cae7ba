using UnityEngine;

/// <summary>
/// The player's side of the interaction panel: the player's pack as an item list.
/// </summary>
public class GameUI_InteractPlayerOption : GameUI_InteractOption {

    public GameUI_ItemStore uiItemStore;

    void Awake()
    {
        uiItemStore.onItemSelectEvent += _onItemSelect;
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

    protected override void _onRestoration() {
        uiItemStore.restoration();
    }

    private void _onItemSelect(GameUI_InteractItemOption itemOpt) {
        _onChildClicked(this);
    }
}
