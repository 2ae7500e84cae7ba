using UnityEngine;

/// <summary>
/// The shared frame for the item selected in any item list: one option per usable action of the
/// item (run through the player by GameUI_ActionGroup), and a group for the main buttons that the
/// goods options add (take, buy).
/// </summary>
public class GameUI_ItemActionFrame : MonoBehaviour {

    public GameUI_ActionGroup uiActGroup;
    public RectTransform uiMainBtnGroup;

    private static GameUI_ItemActionFrame m_instance;
    public static GameUI_ItemActionFrame instance
    {
        get { return m_instance; }
    }

    void Awake()
    {
        m_instance = this;
    }

    public void open(ItemGoods ig, bool actEnabled)
    {
        gameObject.SetActive(true);
        // A locked list (shop, trash) shows the item's buttons but none of its actions.
        if (actEnabled) {
            uiActGroup.open(ig.actOptions);
        }
    }

    public void clear()
    {
        uiActGroup.clear();
        clearMainBtnGroup();
    }

    public void close()
    {
        clear();
        gameObject.SetActive(false);
    }

    public void clearMainBtnGroup()
    {
        foreach (Transform child in uiMainBtnGroup) {
            Destroy(child.gameObject);
        }
    }
}
