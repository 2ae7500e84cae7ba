/*
 * Keeps one side of the interaction panel: the owner whose actions it lists, the option it is
 * paired with, and a selected flag. What each kind of side draws is left to the protected virtual
 * hooks. Each public call updates state first and then runs its hook, except close and destroy,
 * which run the hook before the object is deactivated or destroyed. Clicks leave through
 * onClickedEvent.
 */
using UnityEngine;

/// <summary>
/// Base of one side of the interaction panel: the owner it shows, the option it interacts with
/// (target), its selected state, and the hooks that each kind of option fills in.
/// </summary>
public class GameUI_InteractOption : MonoBehaviour {

    public GameUI_ActionGroup uiActGroup;

    protected ICharacterUseable m_owner;
    protected GameUI_InteractOption m_target;
    protected bool m_onSelect;
    private bool m_single;

    public delegate void onClickedDel(GameUI_InteractOption opt);
    public event onClickedDel onClickedEvent;

    public ICharacterUseable owner {
        get { return m_owner; }
    }

    public GameUI_InteractOption target {
        get { return m_target; }
    }

    /// <summary>
    /// True when this is the only goods option in the frame.
    /// </summary>
    public bool single {
        get { return m_single; }
        set { m_single = value; }
    }

    public bool haveInteractEvent {
        get { return _haveInteractEvent(); }
    }

    /// <summary>
    /// Clears the selected flag without calling _onDeselect. The subclass resets next, and then the
    /// action list is rebuilt from the new owner's actOptions.
    /// </summary>
    public void reset(ICharacterUseable owner) {
        m_owner = owner;
        m_onSelect = false;
        _onReset(owner);

        // 列出主体的行为
        uiActGroup.clear();
        uiActGroup.open(owner.actOptions);
    }

    public void open() {
        gameObject.SetActive(true);
        _onOpen();
    }

    public void close() {
        _onClose();
        gameObject.SetActive(false);
    }

    public void select() {
        // select and deselect return early when the flag already matches, so each hook runs once
        // per change of state.
        if (m_onSelect) {
            return;
        }
        m_onSelect = true;
        _onSelect();
    }

    public void deselect() {
        if (!m_onSelect) {
            return;
        }
        m_onSelect = false;
        _onDeselect();
    }

    public void interact(GameUI_InteractOption target) {
        m_target = target;
        _onInteract(target);
    }

    public void restoration() {
        _onRestoration();
    }

    public void destroy() {
        _onDestroy();
        Destroy(gameObject);
    }

    public void onClicked() {
        _onChildClicked(this);
    }

    /// <summary>
    /// Raises onClickedEvent with the given option; if nothing has subscribed, the click is
    /// dropped.
    /// </summary>
    protected void _onChildClicked(GameUI_InteractOption opt) {
        if (onClickedEvent != null) {
            onClickedEvent(opt);
        }
    }

    #region 虚函数
    protected virtual bool _haveInteractEvent() {
        // By default an option has something to offer only when its owner lists at least one
        // action, so reset must have set the owner first.
        return m_owner.actOptions.Count > 0;
    }
    protected virtual void _onReset(ICharacterUseable owner) { }
    protected virtual void _onOpen() { }
    protected virtual void _onClose() { }
    protected virtual void _onSelect() { }
    protected virtual void _onDeselect() { }
    protected virtual void _onInteract(GameUI_InteractOption target) { }
    protected virtual void _onRestoration() { }
    protected virtual void _onDestroy() { }
    #endregion
}
