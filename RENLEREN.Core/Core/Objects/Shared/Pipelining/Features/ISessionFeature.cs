namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// The session a pipeline runs for.
    /// </summary>
    public interface ISessionFeature
    {
        string UserName { get; }
    }
}
