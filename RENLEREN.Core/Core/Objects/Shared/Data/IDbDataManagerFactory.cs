using RENLEREN.Core.BuildingBlocks.Infrastructure;

namespace RENLEREN.Core.Objects.Shared.Data
{
    /// <summary>
    /// Creates data managers that run queries through a connection context.
    /// </summary>
    public interface IDbDataManagerFactory
    {
        IDbDataManager Create(IConnectionContext connectionContext);
    }
}
