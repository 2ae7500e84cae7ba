/// <summary>
/// Say weights of the word kinds a character speaks (Goods uses 6 for the same refusal words).
/// </summary>
public enum EventType
{
    Meet_Unavailable_Act = 6,
}
