/*
 * Builds a row of action option buttons under a container and selects the first one shown;
 * clicking an option selects it, and clicking the already selected option again makes the player
 * perform its action. open creates the buttons, each subscribed to _onActOptionClicked, while
 * clear destroys them and drops the selection, so clear is expected between opens to keep old
 * buttons from stacking up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUI_ActionGroup : MonoBehaviour {
    
    public GameUI_ActionOption objActOpt;
    public RectTransform uiActOptGroup;

    /// <summary>
    /// The option currently highlighted; a second click on this same option triggers its action
    /// instead of reselecting it.
    /// </summary>
    private GameUI_ActionOption m_curActOpt;

    public void open(IEnumerable<ActionOption> acts) {
        gameObject.SetActive(true);
        // 选择第一个操作
        bool isFirst = true;
        foreach (ActionOption act in acts) {
            // 如果硬下限失败，不生成
            // 否则硬下限通过，生成。软下限是否通过暂不检查
            if (act.checker.unusableHardAct || act.check()) {
                GameUI_ActionOption ui = _createActOptUI(act);
                if (isFirst) {
                    isFirst = false;
                    // Routing the first new button through the click handler selects it rather
                    // than executing it, because it is a fresh object and so differs from
                    // m_curActOpt.
                    _onActOptionClicked(ui);
                }
            }
        }
    }

    public void close() {
        gameObject.SetActive(false);
    }

    public void clear() {
        m_curActOpt = null;
        GameUI_ActionOption[] uis = uiActOptGroup.GetComponentsInChildren<GameUI_ActionOption>();
        foreach (GameUI_ActionOption ui in uis) {
            Destroy(ui.gameObject);
        }
    }

    private GameUI_ActionOption _createActOptUI(ActionOption ao) {
        GameUI_ActionOption group = Instantiate<GameUI_ActionOption>(objActOpt);
        group.set(ao);
        group.onClickedEvent += _onActOptionClicked;
        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the new parent.
        group.transform.SetParent(uiActOptGroup, false);
        return group;
    }

    private void _onActOptionClicked(GameUI_ActionOption opt) {
        // 点击同一个操作执行Action
        if (m_curActOpt == opt) {
            Player p = GameWorld.Player;
            // The action is created for the goods the player has entered, or for the player itself
            // when there is none.
            p.doAction (opt.actOpt.createAction (p.currentEnterGoods != null ? (ICharacterUseable)p.currentEnterGoods : p));
            return;
        }

        // 更新选择当前操作项
        if (m_curActOpt != null) {
            m_curActOpt.deselect ();
        }

        if (opt != null) {
            m_curActOpt = opt;
            opt.select ();
            // Records the chosen action on the player as well, so the selection is visible outside
            // this UI.
            GameWorldManager.instance.player.currentSelectAct = opt.actOpt;
        }
    }
}
