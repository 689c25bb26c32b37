namespace RENLEREN.Core.BuildingBlocks.Application
{
    /// <summary>
    /// A unit of background work that the host runs periodically; ToString gives its display name.
    /// </summary>
    public interface IBackgroundTask
    {
        Task Execute(CancellationToken cancellationToken);
    }
}
