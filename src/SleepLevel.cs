/// <summary>
/// Grade of the sleep need, as its AttributeGradeValue counts it (grades start at 1).
/// </summary>
public enum SleepLevel
{
    Happy = 1,
    Excitement = 2,
    Health = 3,
    Normal = 4,
    Weak = 5,
}
