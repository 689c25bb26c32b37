namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// The token that cancels a pipeline run.
    /// </summary>
    public interface ICancellationTokenFeature
    {
        CancellationToken CancellationToken { get; }
    }
}
