/// <summary>
/// Grade of the clean need, as its AttributeGradeValue counts it (grades start at 1).
/// </summary>
public enum CleanLevel
{
    VeryUnclean = 1,
    Unclean = 2,
    Normal = 3,
    Clean = 4,
    VeryClean = 5,
}
