namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// The services a pipeline run resolves from.
    /// </summary>
    public interface IServiceProviderFeature
    {
        IServiceProvider Services { get; }
    }
}
