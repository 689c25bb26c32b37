namespace RENLEREN.Core.BuildingBlocks.Infrastructure
{
    /// <summary>
    /// Creates a repository bound to the given connection context; the unit of work resolves it
    /// from the container.
    /// </summary>
    public interface IRepositoryFactory<TRepository>
    {
        TRepository Create(IConnectionContext connectionContext);
    }
}
