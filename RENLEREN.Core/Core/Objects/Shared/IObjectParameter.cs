namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// A parameter an object takes when it runs.
    /// </summary>
    public interface IObjectParameter
    {
        string Name { get; }

        string Description { get; }

        DataType DataType { get; }
    }
}
