/// <summary>
/// How a get-something tip appears: fading in, or rising.
/// </summary>
public enum ShowType
{
    Fade,
    Up,
}
