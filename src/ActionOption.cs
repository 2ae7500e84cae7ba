/*
 * Describes an action that could be performed: a table action id string plus owner, manager and
 * checker. The table row is looked up lazily and cached in _ta. createAction turns the option into
 * an Action bound to a given manager part, while classId, name and check read the same cached row.
 * clone copies the cached row so the copy skips the lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//可选的行为
public class ActionOption {
    public string             actionId;
    public ICharacterUseable  ownerPart;
    public ICharacterUseable  managerPart;
    public GameLogic.IActionChecker checker;
    /// <summary>
    /// Cached table row; an ActionId of 0 means it has not been looked up yet.
    /// </summary>
    TBL_Action                _ta;

    public ActionOption(string actId,ICharacterUseable manager,ICharacterUseable owner,GameLogic.IActionChecker checker) {
        // All spaces are removed, so an id of "1 2" is later parsed as 12.
        actionId = actId.Replace(" ",string.Empty);
        ownerPart = owner;
        managerPart = manager;
        this.checker = checker;
    }

    public ActionOption clone() {
        return new ActionOption(actionId,managerPart,ownerPart,checker){_ta = _ta};
    }

    //由actionOption创建的行为，才真正开始了（已经告知下层开始实施了，只不过现在下层还没完成）
    public Action createAction(ICharacterUseable targetManagerPart) {
        // The row comes from table 0, keyed by the parsed id. int.Parse throws on a non-numeric
        // id. A missing id logs a warning and yields no action.
        if(_ta.ActionId == 0) {
            Dictionary<int, TBL_Action> dict = TableDataManager<TBL_Action>.instance.getTbls(0);
            if (!dict.TryGetValue(int.Parse(actionId), out _ta)) {
                Debug.LogWarning("Not found Action ID:" + actionId);
                return null;
            }
        }
        // The manager passed in, not this option's own managerPart, becomes the action's manager.
        return new Action(_ta, checker, targetManagerPart,ownerPart);
    }
    public int classId {
        get {
            // Same lookup as createAction; a missing id gives class 0.
            if (_ta.ActionId == 0) {
                Dictionary<int, TBL_Action> dict = TableDataManager<TBL_Action>.instance.getTbls(0);
                if (!dict.TryGetValue(int.Parse(actionId), out _ta)) {
                    Debug.LogWarning("Not found Action ID:" + actionId);
                    return 0;
                }
            }
            return _ta.ClassId;
        }
    }
    public string name {
        get {
            if (_ta.ActionId == 0) {
                Dictionary<int, TBL_Action> dict = TableDataManager<TBL_Action>.instance.getTbls(0);
                if (!dict.TryGetValue(int.Parse(actionId), out _ta)) {
                    Debug.LogWarning("Not found Action ID:" + actionId);
                    return string.Empty;
                }
            }
            return _ta.Name;
        }
    }

    /// <summary>
    /// 检查行为条件是否满足
    /// </summary>
    public bool check() {
        // Mirrors Action.check but takes the class from classId, so it may trigger the table
        // lookup.
        return checker.check(ownerPart == null ? null : ownerPart.features.SelectMany(
            fet => fet.actFeatureList,
            (fet, actFet) => new { fet = fet, actFet = actFet }
        )
        .Where(a => Action.checkActFeature(classId, a.actFet))
        .Select(a => a.actFet.condReviseSet)
        );
    }
}
