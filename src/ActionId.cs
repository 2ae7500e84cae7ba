/// <summary>
/// Action table ids that the code asks for by name (Player.canAct uses the same numbers; 1..7 are
/// also GoodsExt_Base.SpecialActId).
/// </summary>
public enum ActionId
{
    Meal = 2,
    WithKid = 3,
    Sleep = 4,
    TalkWithNpc = 8,
    Sport = 9,
    LeaveScene = 1000000,
}
