using RENLEREN.Core.BuildingBlocks.Infrastructure;

namespace RENLEREN.Core.Objects.Shared.Data
{
    /// <summary>
    /// Gives the connection context of an external data source connection by its id.
    /// </summary>
    public interface IDbConnectionContextProvider
    {
        IConnectionContext Get(string connectionId);
    }
}
