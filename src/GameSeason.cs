/// <summary>
/// Season bits, as the season argument masks hold them (spring 1, summer 2, autumn 4, winter 8).
/// </summary>
public enum GameSeason
{
    Spring = 1,
    Summer = 2,
    Autumn = 4,
    Winter = 8,
}
