using System.Data.Common;

namespace RENLEREN.Core.BuildingBlocks.Infrastructure
{
    /// <summary>
    /// An open database connection shared by repositories; commands it creates are bound to the
    /// connection and to the current transaction, if any.
    /// </summary>
    public interface IConnectionContext
    {
        DbCommand CreateCommand();

        DbTransaction BeginTransaction();
    }
}
