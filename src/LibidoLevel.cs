/// <summary>
/// Grade of the libido need, as its AttributeGradeValue counts it (grades start at 1).
/// </summary>
public enum LibidoLevel
{
    VeryLibido = 1,
    Libido = 2,
    Normal = 3,
    Impatience = 4,
    VeryImpatience = 5,
}
