/// <summary>
/// Grade of the feeling need, as its AttributeGradeValue counts it (grades start at 1).
/// </summary>
public enum FeelingLevel
{
    VeryFeeling = 1,
    Feeling = 2,
    Normal = 3,
    Lucky = 4,
    VeryLucky = 5,
}
