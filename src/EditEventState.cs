/// <summary>
/// Whether the community event editor saves a new event or updates one already uploaded.
/// </summary>
public enum EditEventState
{
    NewEvent,
    EditEvent,
}
