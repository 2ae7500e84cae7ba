/*
 * Shows one goods entry in the interaction panel. When reset with a Goods owner, it works out
 * whether the goods have a crafting tab (formula store) and an item tab (item store), sets up the
 * switch button and the item action lock, opens the preferred tab and rebuilds the feature labels.
 * Selections in the two child stores are passed up through _onChildClicked. Selecting an item also
 * fills the shared GameUI_ItemActionFrame button group with take or buy buttons. Taking and buying
 * move items from the goods pack into the player's pack, and the target is cast to
 * GameUI_InteractPlayerOption so its item list can be refreshed.
 */
using UnityEngine;
using GameLogic;
using UnityEngine.UI;

public class GameUI_InteractGoodsOption : GameUI_InteractOption {

    public GameUI_FeatureLabel objFeatureLabel;
    public RectTransform uiFeatureLabelGroup;

    public UI_SwitchButton uiSwitchBtn;

    public GameUI_ItemStore uiItemStore;
    public GameUI_ItemFormulaStore uiFormulaStore;

    public RectTransform objSubBtn_take;
    public RectTransform objSubBtn_buy;

    public UnityEngine.UI.Button objMainBtn_take;
    public UnityEngine.UI.Button objMainBtn_buy;

    /// <summary>
    /// Which tab is open. Only _openStoreFrame, _openMakeFrame and _closeFrame set it, and the
    /// animation helpers read it to pick clips.
    /// </summary>
    public enum State {
        Nothing,
        Make,
        Storage
    }
    public enum FoldType {
        Normal,
        Short,
        Long
    }

    /// <summary>
    /// Set from the owner in _onReset; every handler below reads it without a null check.
    /// </summary>
    private Goods m_goods;
    private Animator m_anim;

    private bool m_storeEnabled;
    private bool m_itemMakerEnabled;

    private LayoutElement m_layoutElement;
    private RectTransform m_rectTf;

    /// <summary>
    /// Computed in _onReset; they decide which switch side can open a tab and feed
    /// _haveInteractEvent.
    /// </summary>
    private bool m_haveMakeAct;
    private bool m_haveStore;

    State m_state = State.Nothing;
    public State state {
        get { return m_state; }
    }

    /// <summary>
    /// The child store and switch events are wired once here, before any _onReset, so selections
    /// made in the child lists reach this option.
    /// </summary>
    void Awake()
    {
        m_anim = GetComponent<Animator>();

        // 监听子物体事件
        {
            // GameUI_ItemStore事件
            uiItemStore.onItemSelectEvent += _onItemSelect;
            uiItemStore.onItemSubBtnClickedEvent += _onSubBtnClicked;
            uiItemStore.onSetItemSubBtnEvent += _setItemSubBtn;
            // GameUI_ItemFormulaStore事件
            uiFormulaStore.onFormulaSelectEvent += _onFormulaSelect;
        }

        m_layoutElement = GetComponent<LayoutElement>();
        m_rectTf = GetComponent<RectTransform>();

        uiSwitchBtn.onClickedEvent += _onSwitchBtnClicked;
    }

    /// <summary>
    /// Copies the RectTransform height into the LayoutElement so the parent layout follows the
    /// current size; the comparison avoids writing the same value every frame.
    /// </summary>
    void Update()
    {
        float targetHeight = m_rectTf.sizeDelta.y;
        if(m_layoutElement.preferredHeight != targetHeight) {
            m_layoutElement.preferredHeight = targetHeight;
        }
    }

    #region GameUI_InteractOption虚函数
    protected override bool _haveInteractEvent() {
        // The option counts as interactive if it has a crafting tab, an item tab or at least one
        // owner action option.
        return m_haveMakeAct || m_haveStore || m_owner.actOptions.Count > 0;
    }
    #endregion

    #region 功能事件响应函数
    /// <summary>
    /// Switch value 0 is the left (crafting) side and 1 the right (item) side, matching leftText
    /// and rightText in _onReset; picking a side with no content closes both frames instead.
    /// </summary>
    private void _onSwitchBtnClicked() {
        if (uiSwitchBtn.value == 0) {
            // 打开制作项
            if (m_haveMakeAct) {
                // Close the other store first so only one list is visible.
                uiItemStore.close();
                _openMakeFrame();
            }
            else {
                _closeFrame();
            }
        }
        else {
            // 打开物品项目
            if (m_haveStore) {
                uiFormulaStore.close();
                _openStoreFrame();
            } else {
                _closeFrame();
            }
        }

        // 关闭物品选择框
        var parentFrame = target as GameUI_InteractPlayerOption;
        // The previous item selection no longer applies, so the shared action frame is dismissed
        // and the player's sub buttons are rebuilt.
        GameUI_ItemActionFrame.instance.close();
        parentFrame.uiItemStore.updateItemsSubBtn();

        onClicked();
    }
    private void _openStoreFrame() {
        m_state = State.Storage;
        uiItemStore.open();
        // _playOpenAnim reads m_state, so the state must be set before the call.
        _playOpenAnim();
    }
    private void _openMakeFrame() {
        m_state = State.Make;
        uiFormulaStore.open();
        _playOpenAnim();
    }
    private void _closeFrame() {
        // Reset before _playCloseAnim so the default branch chooses the short clips.
        m_state = State.Nothing;
        uiItemStore.close();
        uiFormulaStore.close();
        _playCloseAnim();
    }
    #endregion

    #region 实现基类的状态切换函数
    /// <summary>
    /// Called when the option is bound to an owner. The owner is cast to Goods and every step below
    /// reads it: tab availability, store locks, switch visibility, the initial tab and the feature
    /// labels, in that order.
    /// </summary>
    protected override void _onReset(ICharacterUseable owner) {
        m_goods = owner as Goods;

        m_storeEnabled = true;

        // 列举功能的特性
        m_haveMakeAct = GameWorld.Player.haveMakeAct(m_goods);
        // Trash and Null store types count as having no store, so the item tab and switch stay
        // unavailable for them.
        m_haveStore = m_goods.storeType != Goods.StoreType.Null && m_goods.storeType != Goods.StoreType.Trash;

        // Start from the short closed pose; any tab opened further down replaces it.
        m_anim.PlayInFixedTime("GoodsOption_Close_Short");
        // Shops force the storage interaction and lock item actions, storage unlocks them, trash
        // locks them, and any other type unlocks them.
        switch (m_goods.storeType) {
        case Goods.StoreType.Shop:
        case Goods.StoreType.SellShop:
            // Overwrites the goods' own priority, so a shop always opens its item tab in the
            // switch below.
            m_goods.interactType = Goods.InteractPriorityType.Storage;
            uiItemStore.actLock = true;
            break;
        case Goods.StoreType.Storage:
            m_storeEnabled = true;
            uiItemStore.actLock = false;
            break;
        case Goods.StoreType.Trash:
            uiItemStore.actLock = true;
            m_storeEnabled = false;
            break;
        default:
            uiItemStore.actLock = false;
            m_storeEnabled = false;
            break;
        }

        // 打开物品制作界面
        if (!m_haveMakeAct) {
            // Without a crafting tab the left label is blanked and the formula store is left
            // untouched; otherwise it is cleared and refilled for these goods.
            uiSwitchBtn.leftText = string.Empty;
        }
        else {
            uiFormulaStore.clear();
            uiFormulaStore.init(m_goods);
        }

        // 打开物品管理界面
        if (!m_haveStore) {
            uiSwitchBtn.rightText = string.Empty;
        }
        else {
            // With pack storing disabled the right label is blanked, but the store is still filled
            // so its contents can be listed.
            if (!m_goods.packStoreEnabled) {
                uiSwitchBtn.rightText = string.Empty;
            }
            uiItemStore.clear();
            uiItemStore.init(m_goods.goodsPack);
        }

        // 切换选项卡类型
        if (m_goods.storeType == Goods.StoreType.Shop || m_goods.storeType == Goods.StoreType.SellShop) {
            // Shops and goods without a store hide the switch, leaving only the tab opened below.
            uiSwitchBtn.gameObject.SetActive(false);
        }
        else if (!m_haveStore) {
            uiSwitchBtn.gameObject.SetActive(false);
        }
        else {
            uiSwitchBtn.gameObject.SetActive(true);
        }

        // 根据物品的功能打开对应的选项卡
        switch (m_goods.interactType) {
        case Goods.InteractPriorityType.Nothing:
            break;
        case Goods.InteractPriorityType.Make:
            if (m_haveMakeAct) {
                _openMakeFrame();
            }
            break;
        case Goods.InteractPriorityType.MakeOrStorage:
            if (m_haveMakeAct) {
                _openMakeFrame();
            }
            else if (m_haveStore) {
                uiSwitchBtn.value = 1;
                _openStoreFrame();
            }
            break;
        case Goods.InteractPriorityType.Storage:
            if (m_haveStore) {
                uiSwitchBtn.value = 1;
                _openStoreFrame();
            }
            break;
        case Goods.InteractPriorityType.StorageOrMake:
            if (m_haveStore && m_goods.goodsPack.itemList.Count > 0) {
                uiSwitchBtn.value = 1;
                _openStoreFrame();
            }
            else if (m_haveMakeAct) {
                _openMakeFrame();
            }
            break;
        }

        // 初始化特性标签
        // 清除遗留标签
        var lastTagArr = uiFeatureLabelGroup.GetComponentsInChildren<GameUI_FeatureLabel>();
        foreach (var tag in lastTagArr) {
            Destroy(tag.gameObject);
        }
        var featrueArr = m_goods.features;
        foreach (var feature in featrueArr) {
            // One label per feature; SetParent with false lets the group layout place it, and
            // negative features are flagged to the label.
            var label = Instantiate(objFeatureLabel);
            label.transform.SetParent(uiFeatureLabelGroup, false);
            label.set(feature.name, feature.negative);
        }
    }

    protected override void _onOpen() {
        uiFormulaStore.open();
        uiItemStore.open();
    }
    protected override void _onClose() {
        // Clearing before closing leaves both lists empty until the next _onReset fills them.
        uiFormulaStore.clear();
        uiItemStore.clear();
        uiFormulaStore.close();
        uiItemStore.close();
    }
    #endregion

    #region 事件
    protected void _onFormulaSelect(GameUI_ItemFormulaOption formulaOpt) {
        // Selecting a formula or an item reports this option to the base class as the clicked
        // child.
        _onChildClicked(this);
    }

    protected void _onItemSelect(GameUI_InteractItemOption itemOpt) {
        _onChildClicked(this);
        // Item selection also rebuilds the main action buttons for the new selection.
        _openMainBtnFrame();
    }

    /// <summary>
    /// Runs when an item's sub button is pressed, and only acts when the target belongs to a
    /// Player. In a shop the cost is checked and deducted before the item is given; in storage the
    /// item is given for free. In any other case the sub button is removed.
    /// </summary>
    protected void _onSubBtnClicked(GameUI_InteractItemOption itemOpt) {
        // 玩家购买物品的逻辑
        if (m_target != null && m_target.owner is Player) {
            var player = m_target.owner as Player;
            if (m_goods.storeType == Goods.StoreType.Shop ||
                m_goods.storeType == Goods.StoreType.SellShop) {

                // 需求花钱
                var cost = GameWorldManager.instance.getItemBuyCost(itemOpt.item);
                // Example: a cost of 30 with 20 money shows a system message and returns with
                // nothing moved; with 50 money, 20 is left after buying.
                if (cost > player.money) {
                    player.say_system("= =钱不够!");
                    return;
                }
                else {
                    player.money -= cost;
                    m_goods.goodsPack.give(itemOpt.item, player.goodsPack, 0);

                    // 更新物品界面
                    var parentFrame = target as GameUI_InteractPlayerOption;
                    // Refresh the player's list so the received item appears there.
                    parentFrame.uiItemStore.updateAllItemInfo();
                }
            }
            else if(m_goods.storeType == Goods.StoreType.Storage) {
                m_goods.goodsPack.give(itemOpt.item, player.goodsPack, 0);
                
                // 更新物品界面
                var parentFrame = target as GameUI_InteractPlayerOption;
                parentFrame.uiItemStore.updateAllItemInfo();
            }
            else {
                itemOpt.setSubBtn(null);
            }
        }
        else {
            itemOpt.setSubBtn(null);
        }
    }

    /// <summary>
    /// Chooses each item's sub button: a buy button showing the cost in shops, or a take button in
    /// storage with pack storing on. Otherwise there is none. A shop without a buy prefab falls
    /// through to the storage check, which fails, so it gets no button.
    /// </summary>
    protected void _setItemSubBtn(GameUI_InteractItemOption itemOpt) {
        if(m_target != null && m_target.owner is Player) {
            if (m_goods.storeType == Goods.StoreType.Shop ||
                m_goods.storeType == Goods.StoreType.SellShop) {
                if (objSubBtn_buy != null) {
                    var newSubBtn = Instantiate(objSubBtn_buy);
                    // The buy prefab needs a child named Money that carries a Text.
                    var moneyText = newSubBtn.FindChild("Money").GetComponent<Text>();
                    moneyText.text = GameWorldManager.instance.getItemBuyCost(itemOpt.item).ToString();
                    itemOpt.setSubBtn(newSubBtn);
                    return;
                }
            }
            if (m_goods.storeType == Goods.StoreType.Storage && m_goods.packStoreEnabled && objSubBtn_take != null) {
                itemOpt.setSubBtn(Instantiate(objSubBtn_take));
            }
            else {
                itemOpt.setSubBtn(null);
            }
        }
        else {
            itemOpt.setSubBtn(null);
        }
    }
    #endregion

    #region 状态控制函数
    protected override void _onSelect()
    {
        // Selection plays the open clip for the current tab, and deselection the close clip.
        _playOpenAnim();
    }
    protected override void _onDeselect()
    {
        _playCloseAnim();
    }
    protected override void _onInteract(GameUI_InteractOption target)
    {
        // When another option interacts, this list only refreshes its sub buttons.
        uiItemStore.updateItemsSubBtn();
    }
    protected override void _onRestoration()
    {
        uiItemStore.restoration();
        uiFormulaStore.restoration();
    }
    #endregion

    #region 状态样式控制函数
    /// <summary>
    /// With a tab open, a single option plays the long open clip, while one among others plays the
    /// plain close clip. With no tab open, the short open clip plays.
    /// </summary>
    void _playOpenAnim()
    {
        switch (m_state) {
        case State.Storage:
            if (single) {
                m_anim.PlayInFixedTime("GoodsOption_Open_Long");
            }
            else {
                m_anim.PlayInFixedTime("GoodsOption_Close");
            }
            break;
        case State.Make:
            if (single) {
                m_anim.PlayInFixedTime("GoodsOption_Open_Long");
            }
            else {
                m_anim.PlayInFixedTime("GoodsOption_Close");
            }
            break;
        default:
            m_anim.PlayInFixedTime("GoodsOption_Open_Short");
            break;
        }
    }

    /// <summary>
    /// Mirrors _playOpenAnim. With no tab open, the short open pose is kept only while the option
    /// is single and selected.
    /// </summary>
    void _playCloseAnim()
    {
        switch (m_state) {
        case State.Storage:
            if (single) {
                m_anim.PlayInFixedTime("GoodsOption_Close_Long");
            }
            else {
                m_anim.PlayInFixedTime("GoodsOption_Open");
            }
            break;
        case State.Make:
            if (single) {
                m_anim.PlayInFixedTime("GoodsOption_Close_Long");
            }
            else {
                m_anim.PlayInFixedTime("GoodsOption_Open");
            }
            break;
        default:
            if (single && m_onSelect) {
                m_anim.PlayInFixedTime("GoodsOption_Open_Short");
            }
            else {
                m_anim.PlayInFixedTime("GoodsOption_Close_Short");
            }
            break;
        }
    }
    #endregion

    #region 功能控制
    /// <summary>
    /// The three take handlers differ only in the amount passed to give (0, 10 and 100) for the
    /// three take buttons built in _openMainBtnFrame. Each then refreshes this list and the
    /// player's list.
    /// </summary>
    void _onMainBtn_TakeAllClicked()
    {
        if (target == null) {
            return;
        }
        var ig = uiItemStore.curSelectItem;
        var player = GameWorld.Player;
        m_goods.goodsPack.give(ig.item, player.goodsPack, 0);
        uiItemStore.updateAllItemInfo();
        (target as GameUI_InteractPlayerOption).uiItemStore.updateAllItemInfo();
    }
    void _onMainBtn_TakeTenClicked()
    {
        if (target == null) {
            return;
        }
        var ig = uiItemStore.curSelectItem;
        var player = GameWorld.Player;
        m_goods.goodsPack.give(ig.item, player.goodsPack, 10);
        uiItemStore.updateAllItemInfo();
        (target as GameUI_InteractPlayerOption).uiItemStore.updateAllItemInfo();
    }
    void _onMainBtn_TakeHundredClicked()
    {
        if (target == null) {
            return;
        }
        var ig = uiItemStore.curSelectItem;
        var player = GameWorld.Player;
        m_goods.goodsPack.give(ig.item, player.goodsPack, 100);
        uiItemStore.updateAllItemInfo();
        (target as GameUI_InteractPlayerOption).uiItemStore.updateAllItemInfo();
    }
    /// <summary>
    /// Same money check as _onSubBtnClicked, but the buyer is GameWorld.Player rather than the
    /// target's owner.
    /// </summary>
    void _onMainBtn_BuyClicked()
    {
        if (target == null) {
            return;
        }
        var ig = uiItemStore.curSelectItem;
        var player = GameWorld.Player;

        var cost = GameWorldManager.instance.getItemBuyCost(ig.item);
        if(cost > player.money) {
            player.say_system("= =钱不够!");
        }
        else {
            player.money -= cost;
            m_goods.goodsPack.give(ig.item, player.goodsPack, 0);
        }
    }
    #endregion

    #region 主选项组操作
    /// <summary>
    /// Rebuilds the shared main button group for the selected item. The group is cleared first, so
    /// each early return leaves it empty.
    /// </summary>
    void _openMainBtnFrame()
    {
        var parent = GameUI_ItemActionFrame.instance.uiMainBtnGroup;
        GameUI_ItemActionFrame.instance.clearMainBtnGroup();
        // 如果当前选择物品为空
        if (uiItemStore.curSelectItem == null) {
            return;
        }

        var item = uiItemStore.curSelectItem.item;
        
        if (target == null) {
            return;
        }
        if (target.owner is Player) {
            Player player = target.owner as Player;
            // 并且储存柜支持取出物品，打开按钮支持。
            if (m_goods.storeType == Goods.StoreType.Storage && m_goods.packStoreEnabled) {
                var newTakeAllBtn = Instantiate(objMainBtn_take);
                newTakeAllBtn.GetComponent<GameUI_ItemMainBtn>().value.text = "全部";
                newTakeAllBtn.onClick.AddListener(() => {
                    _onMainBtn_TakeAllClicked();
                });

                // 开启堆叠
                if (item.complete && item.itemData.canStack) {
                    // 10%
                    var newTakeTenBtn = Instantiate(objMainBtn_take);
                    newTakeTenBtn.GetComponent<GameUI_ItemMainBtn>().value.text = "10%";
                    newTakeTenBtn.onClick.AddListener(() => {
                        _onMainBtn_TakeTenClicked();
                    });
                    
                    // 100%
                    var newTakeHundredBtn = Instantiate(objMainBtn_take);
                    newTakeHundredBtn.GetComponent<GameUI_ItemMainBtn>().value.text = "100%";
                    newTakeHundredBtn.onClick.AddListener(() => {
                        _onMainBtn_TakeHundredClicked();
                    });

                    // Parenting order places the two partial buttons before the take-all button in
                    // the group.
                    newTakeTenBtn.transform.SetParent(parent, false);
                    newTakeHundredBtn.transform.SetParent(parent, false);
                }

                newTakeAllBtn.transform.SetParent(parent, false);
            }
            else if (m_goods.storeType == Goods.StoreType.SellShop ||
                m_goods.storeType == Goods.StoreType.Shop) {
                // 购买按钮
                var newBuyBtn = Instantiate(objMainBtn_buy);
                newBuyBtn.GetComponent<GameUI_ItemMainBtn>().value.text = GameWorldManager.instance.getItemBuyCost(item).ToString();
                newBuyBtn.onClick.AddListener(() => {
                    _onMainBtn_BuyClicked();
                });
                newBuyBtn.transform.SetParent(parent, false);
            }
        }
    }
    #endregion

    #region 界线
    protected override void _onDestroy()
    {
        // Both child stores are torn down together with this option.
        uiFormulaStore.destroy();
        uiItemStore.destroy();
    }
    #endregion
}
