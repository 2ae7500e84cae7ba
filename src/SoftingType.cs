/// <summary>
/// LayoutImage direction: ST_LEFT lays children in a row, ST_TOP stacks them in a column.
/// </summary>
public enum SoftingType
{
    ST_LEFT,
    ST_TOP,
}
