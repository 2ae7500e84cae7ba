using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something a character can use or act with (goods, an item, another character): what it shows,
/// the actions it offers and the features that revise them, and the hooks an action calls on it.
/// </summary>
public interface ICharacterUseable
{
    string uName { get; }
    string uDesc { get; }
    int uLevel { get; set; }
    Sprite uIcon { get; }
    List<Feature> features { get; }
    List<ActionOption> actOptions { get; }

    void onActionStart(Character user, Action act);
    void onActionDoing(Character user, Action act);
    void onActionEnd(Character user, Action act, ActionController.ActionEndType endType);
    void onActionHardDoing(Character user, Action act);
    void onActionConditionFailed(Character user, Action act);
}
