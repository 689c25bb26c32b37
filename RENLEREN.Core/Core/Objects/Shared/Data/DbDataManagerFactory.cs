/*
 * Each call returns a new DbDataManager over the given context; the null check on the context
 * happens in its constructor.
 */
using RENLEREN.Core.BuildingBlocks.Infrastructure;

namespace RENLEREN.Core.Objects.Shared.Data
{
    /// <summary>
    /// Creates DbDataManager instances.
    /// </summary>
    public class DbDataManagerFactory : IDbDataManagerFactory
    {
        public IDbDataManager Create(IConnectionContext connectionContext)
        {
            return new DbDataManager(connectionContext);
        }
    }
}
