namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// Holds the token that cancels a pipeline run.
    /// </summary>
    public class CancellationTokenFeature : ICancellationTokenFeature
    {
        public CancellationTokenFeature(CancellationToken cancellationToken)
        {
            this.CancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken { get; }
    }
}
