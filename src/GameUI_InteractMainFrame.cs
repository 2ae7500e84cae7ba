using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The interaction panel: the player's side (its pack) and, when the player is at a goods, one
/// goods option for the goods and for each member of its group. Selecting in one option restores
/// the others.
/// </summary>
public class GameUI_InteractMainFrame : MonoBehaviour {

    public GameUI_InteractPlayerOption uiPlayerOpt;
    public GameUI_InteractGoodsOption objGoodsOpt;
    public RectTransform uiGoodsOptGroup;

    private List<GameUI_InteractGoodsOption> m_goodsOptList = new List<GameUI_InteractGoodsOption>();

    private static GameUI_InteractMainFrame m_instance;
    public static GameUI_InteractMainFrame instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
        uiPlayerOpt.onClickedEvent += _onOptionClicked;
    }

    void Start()
    {
        // The panel starts closed; the stage opens it on entering goods or with the pack button.
        close();
    }

    public void open(Goods goods)
    {
        close();
        uiPlayerOpt.open();

        var goodsList = new List<Goods>() { goods };
        goodsList.AddRange(goods.memberList);
        foreach (var g in goodsList) {
            var opt = Instantiate(objGoodsOpt);
            opt.transform.SetParent(uiGoodsOptGroup, false);
            opt.single = goodsList.Count == 1;
            opt.reset(g);
            // A member with nothing to make, store or do gets no option.
            if (!opt.haveInteractEvent) {
                opt.destroy();
                continue;
            }
            opt.onClickedEvent += _onOptionClicked;
            opt.interact(uiPlayerOpt);
            m_goodsOptList.Add(opt);
        }
        // The player's side acts on the first goods until another one is chosen.
        if (m_goodsOptList.Count > 0) {
            uiPlayerOpt.interact(m_goodsOptList[0]);
        }
    }

    public void close()
    {
        foreach (var opt in m_goodsOptList) {
            opt.close();
            opt.destroy();
        }
        m_goodsOptList.Clear();
        uiPlayerOpt.interact(null);
        uiPlayerOpt.close();
    }

    /// <summary>
    /// Shows the player's side alone. False when it is already shown or the pack holds nothing,
    /// so the pack button closes the panel instead.
    /// </summary>
    public bool openPlayerPack()
    {
        if (uiPlayerOpt.gameObject.activeSelf || !uiPlayerOpt.haveInteractEvent) {
            return false;
        }
        uiPlayerOpt.open();
        return true;
    }

    private void _onOptionClicked(GameUI_InteractOption opt)
    {
        if (opt != uiPlayerOpt) {
            uiPlayerOpt.restoration();
            uiPlayerOpt.interact(opt);
        }
        foreach (var goodsOpt in m_goodsOptList) {
            if (goodsOpt != opt) {
                goodsOpt.restoration();
                // Only a goods option folds the other goods options; the player's side does not.
                if (opt != uiPlayerOpt) {
                    goodsOpt.deselect();
                }
            }
        }
        opt.select();
    }
}
