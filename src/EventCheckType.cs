/// <summary>
/// When an event is checked. Year..Minute are also the weight units, in the same order, which the
/// editor clamps against; stored as an int in EventData.
/// </summary>
public enum EventCheckType
{
    Year = 0,
    Season = 1,
    Hour = 2,
    Minute = 3,
    OnAction = 4,
    NewGame = 5,
}
