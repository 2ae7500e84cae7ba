/// <summary>
/// Grade of the hunger need, as its AttributeGradeValue counts it (grades start at 1).
/// </summary>
public enum HungerLevel
{
    VeryHungry = 1,
    Hungry = 2,
    Normal = 3,
    Health = 4,
    VeryHealth = 5,
}
