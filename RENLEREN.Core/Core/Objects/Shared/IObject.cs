namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// An object definition of the platform: its display name and the parameters it takes.
    /// </summary>
    public interface IObject
    {
        string DisplayName { get; }

        IReadOnlyCollection<IObjectParameter> Parameters { get; }
    }
}
