/// <summary>
/// Grade of the amusement need, as its AttributeGradeValue counts it (grades start at 1).
/// </summary>
public enum AmusementLevel
{
    VeryBoring = 1,
    Boring = 2,
    Normal = 3,
    Content = 4,
    VeryContent = 5,
}
