/// <summary>
/// Which results an event frame offers; the editor dropdown index, stored as an int in EventData.
/// </summary>
public enum EventResultShowType
{
    All = 0,
    Enabled = 1,
    RandomEnabledOne = 2,
    OrderEnabledOne = 3,
}
