/*
 * Binds one row of action table data to an owner part, a manager part and a condition checker, and
 * passes lifecycle callbacks (start, doing, hard doing, end, condition failed) to the owner when
 * there is one. check() gathers the condition revision sets of every action feature on the owner's
 * features that applies to this action's class, and hands them to the checker. With no owner, the
 * checker receives null. ActionController calls onActStart and onActEnd on the action it runs.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// 行为， 一个行为就是一个独立的行为可执行状态实例
/// </summary>
public class Action {
    // 行为=（发起行为主体-达成条件）->作用对象
    TBL_Action m_data; //-配置数据

    ICharacterUseable m_manager; //- （达成）条件
    ICharacterUseable m_owner;  // - （是）主体

    public int animType;

    bool m_start;

    public bool enabled = true;

    GameLogic.IActionChecker m_checker;

    public Action(TBL_Action actData, GameLogic.IActionChecker checker, ICharacterUseable manager, ICharacterUseable owner) {
        m_data = actData;
        m_manager = manager;
        m_owner = owner;
        m_checker = checker;
    }

    public GameLogic.IActionChecker checker { get {return m_checker;}}
    public TBL_Action               data { get { return m_data; } }
    public ICharacterUseable      managerPart { get { return m_manager; } }
    public ICharacterUseable      ownerPart { get { return m_owner; } }

    //先配置了条件然后这里才能进行比较
    public bool check() {
        // The anonymous pair keeps each feature next to its action feature, but only actFet is
        // read afterwards. The query is deferred, so the features are read only when the checker
        // enumerates the sequence.
        return m_checker.check(m_owner == null ? null : m_owner.features.SelectMany(
                fet => fet.actFeatureList,
                (fet, actFet) => new { fet = fet, actFet = actFet}
            )
            .Where(a => checkActFeature(m_data.ClassId, a.actFet))
            .Select(a => a.actFet.condReviseSet)
            );
    }
    /**
     * 行为开始时
     * 
     */
    public void onActStart(Character user) {
        if (m_owner != null) {
            m_owner.onActionStart(user, this);
        }
    }
    public void onActDoing(Character user) {
        if (m_owner != null) {
            m_owner.onActionDoing(user, this);
        }
    }
    public void onActEnd(Character user, ActionController.ActionEndType endType) {
        if (m_owner != null) {
            m_owner.onActionEnd(user, this, endType);
        }
    }
    public void onActHardDoing(Character user) {
        if (m_owner != null) {
            m_owner.onActionHardDoing(user, this);
        }
    }
    public void onActionConditionFailed(Character user, Action act) {
        if (m_owner != null) {
            m_owner.onActionConditionFailed(user, act);
        }
    }

    /// <summary>
    /// An empty class list makes the feature apply to every action class. Otherwise the class id
    /// must be listed: with a list of {3, 5}, class 4 returns false before its condition set is
    /// checked.
    /// </summary>
    public static bool checkActFeature(int actClassId, FeatureData.ActionFeature af) {
        if (af.actClassIdList.Count > 0 && !af.actClassIdList.Contains(actClassId)) {
            return false;
        }
        return af.condMixSet.check();
    }
}
