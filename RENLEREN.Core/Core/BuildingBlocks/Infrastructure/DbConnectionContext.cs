using System.Data.Common;

namespace RENLEREN.Core.BuildingBlocks.Infrastructure
{
    /// <summary>
    /// One connection from a data source, opened on first use; commands join the transaction that
    /// is open at the time.
    /// </summary>
    public sealed class DbConnectionContext : IConnectionContext, IDisposable
    {
        private readonly DbDataSource dataSource;
        private DbConnection connection;
        private DbTransaction transaction;

        public DbConnectionContext(DbDataSource dataSource)
        {
            Guard.Argument(dataSource, nameof(dataSource)).Against.Null();

            this.dataSource = dataSource;
        }

        public DbCommand CreateCommand()
        {
            var command = Connection.CreateCommand();
            command.Transaction = transaction;
            return command;
        }

        public DbTransaction BeginTransaction()
        {
            transaction = Connection.BeginTransaction();
            return transaction;
        }

        public bool InTransaction => transaction != null;

        /// <summary>
        /// Commits the open transaction, if any; commands then run outside a transaction.
        /// </summary>
        public void Commit()
        {
            transaction?.Commit();
            transaction?.Dispose();
            transaction = null;
        }

        private DbConnection Connection => connection ??= dataSource.OpenConnection();

        public void Dispose()
        {
            transaction?.Dispose();
            connection?.Dispose();
        }
    }
}
