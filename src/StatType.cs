/// <summary>
/// The three main stats that StatTipUI charts.
/// </summary>
public enum StatType
{
    Constitution,
    Wisdom,
    Charisma,
}
