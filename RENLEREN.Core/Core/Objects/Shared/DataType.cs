namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// The data type of a parameter, data source member or placeholder.
    /// </summary>
    public enum DataType
    {
        String = 0,
        Integer = 1,
        Decimal = 2,
        Boolean = 3,
        Date = 4,
        DateTime = 5
    }
}
