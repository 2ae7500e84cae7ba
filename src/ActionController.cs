/*
 * Runs at most one current Action for a character, adding up elapsed game time while it runs and
 * raising start and end events to registered listeners. doAction replaces the current action
 * without ending the old one, and stopAction ends it and then clears it. Subclasses supply the
 * character and the _on* hooks that do the per-frame work. clear resets the timer and the action
 * without raising any event.
 */
using UnityEngine;

public class ActionController {
    public enum ActionEndType {
        System,                //0 系统强制
        Compel,                //1 其他行为强制
        ActEnd,                //2 条件
        ActFinished,           //3 结束
        GoodsUseUp,            //4 物品使用完毕
        ConditionFailed,       //5 前置条件不满足
    }

    public bool             locked;

    /// <summary>
    /// Game time accumulated since the last clear. doAction does not reset it, so it keeps counting
    /// when one action replaces another.
    /// </summary>
    protected float m_timer;
    protected Action                                           m_currentAct;
    public float                                               actFrequency = 60f; //执行游戏逻辑帧率

    protected event onActionStartDelegate                      _onActionStartEvent;
    protected event onActionEndedDelegate                      _onActionEndedEvent;
    protected event onPassiveActionStartDelegate               _onPassiveActionStartEvent;

    public float timer { get { return m_timer; } }

    public delegate void onActionStartDelegate(Action act);
    public delegate void onActionEndedDelegate(Action act, ActionEndType type);
    public delegate void onPassiveActionStartDelegate(Action act);

    public void registerActionStartEvent(onActionStartDelegate del) {
        _onActionStartEvent += del;
    }
    public void releaseActionStartEvent(onActionStartDelegate del) {
        _onActionStartEvent -= del;
    }

    public void registerActionEndedEvent(onActionEndedDelegate del) {
        _onActionEndedEvent += del;
    }
    public void releaseActionEndedEvent(onActionEndedDelegate del) {
        _onActionEndedEvent -= del;
    }

    public void registerPassiveActionStartEvent(onPassiveActionStartDelegate del) {
        _onPassiveActionStartEvent += del;
    }
    public void releasePassiveActionStartEvent(onPassiveActionStartDelegate del) {
        _onPassiveActionStartEvent -= del;
    }

    public Action currentAct { get { return m_currentAct; } }

    /// <summary>
    /// The base returns null. stopAction with leaveGoods set calls leaveGoods on this value, so
    /// only a subclass that returns a character can use that path.
    /// </summary>
    protected virtual Character character { get { return null; } }

    public void update(float gameDeltaTime) {
        // While no action is current, nothing runs and the timer does not grow.
        if (m_currentAct == null) {
            return;
        }
        m_timer += gameDeltaTime;
        _onUpdate(gameDeltaTime);//逻辑代码，可以覆盖
    }

    /// <summary>
    /// 执行行为，并且指定了执行状态 
    /// </summary>
    /// <param name="act">行为实例</param>
    /// <param name="redo">是否重新执行开始逻辑</param>
    /// <returns></returns>
    public bool doAction(Action act,bool redo = true) {
        // The old action receives no end callback or end event here; only stopAction produces
        // those.
        var oldAct = m_currentAct;
        m_currentAct = act;
        _onActionStart(m_currentAct);
        // With redo false and an action already running, only the start event fires, and both
        // _onStart and the action's own start callback are skipped.
        if (oldAct == null ||redo) {
            _onStart();
            // Even with redo, the action's onActStart is skipped when its manager part is the same
            // object as the old action's, for example when switching between two actions on the
            // same item.
            if (oldAct == null || act.managerPart != oldAct.managerPart) {
                act.onActStart(character);
            }
        }
        return true;
    }

    /// <summary>
    /// 结束行为
    /// </summary>
    /// <param name="type">结束类型</param>
    /// <param name="leaveGoods">是否放下物品</param>
    public void stopAction(ActionEndType type = ActionEndType.Compel,bool leaveGoods = true) {
        var oldAct = currentAct;
        // The end hook and the end event fire only when an action is current; leaveGoods and clear
        // run in every case.
        if (m_currentAct != null) {
            _onEnd(type);
            _onActionEnded(oldAct, type);
        }
        if (leaveGoods) {
            character.leaveGoods();
        }
        clear();
    }

    public void clear() {
        _onClear();
        m_timer = 0;
        m_currentAct = null;
    }

    protected virtual void _onUpdate(float deltaTime) { }

    protected virtual void _onStart() { }
    protected virtual void _onEnd(ActionEndType type) { }
    protected virtual void _onPassiveAction(Action act) { }
    protected virtual void _onClear() { }

    protected virtual void _onActionStart(Action act) {
        if (_onActionStartEvent != null) {
            _onActionStartEvent(act);
        }
    }
    protected virtual void _onActionEnded(Action act, ActionEndType type) {
        // Runs before clear, so m_currentAct is still the action being ended; an override must
        // keep that order.
        m_currentAct.onActEnd(character, type);
        if (_onActionEndedEvent != null) {
            _onActionEndedEvent(act, type);
        }
    }

}
