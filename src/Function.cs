/// <summary>
/// Game rule constants.
/// </summary>
public static class Function
{
    /// <summary>
    /// Highest home-salary grade of each family class; grades above Middle are the rich homes.
    /// </summary>
    public enum HomeSalaryClassFamily
    {
        Low = 1,
        Middle = 2,
    }
}
