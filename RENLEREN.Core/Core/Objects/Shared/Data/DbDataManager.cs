/*
 * Runs a SQL text on a command from the injected connection context and reads the rows, up to
 * maxRows when given, into dictionaries with DBNull turned into null. It then records the column
 * count, row count and elapsed time for GetDiagnostics. Dispose only sets a flag that makes later
 * SelectAll calls throw.
 */
using System.Diagnostics;
using RENLEREN.Core.BuildingBlocks.Infrastructure;

namespace RENLEREN.Core.Objects.Shared.Data
{
    /// <summary>
    /// Runs queries through commands of a connection context; the context is not owned and stays open on Dispose.
    /// </summary>
    public class DbDataManager : IDbDataManager
    {
        private readonly IConnectionContext connectionContext;
        /// <summary>
        /// Holds zero columns, zero rows and zero time until the first query completes, so
        /// GetDiagnostics never returns null.
        /// </summary>
        private DbDataManagerDiagnostics diagnostics = new DbDataManagerDiagnostics(0, 0, TimeSpan.Zero);
        private bool disposed;

        public DbDataManager(IConnectionContext connectionContext)
        {
            Guard.Argument(connectionContext, nameof(connectionContext)).Against.Null();

            this.connectionContext = connectionContext;
        }

        public IEnumerable<IDictionary<string, object>> SelectAll(string sql, int? maxRows = null)
        {
            Guard.Argument(sql, nameof(sql)).Against.NullOrWhiteSpace();
            ObjectDisposedException.ThrowIf(this.disposed, this);

            var rows = new List<IDictionary<string, object>>();
            var watch = Stopwatch.StartNew();

            using (var cmd = this.connectionContext.CreateCommand())
            {
                cmd.CommandText = sql;

                using (var reader = cmd.ExecuteReader())
                {
                    var columnCount = reader.FieldCount;

                    // The limit is checked before Read, so no row past maxRows is fetched; a limit
                    // of 0 or a negative limit gives an empty list.
                    while ((maxRows == null || rows.Count < maxRows.Value) && reader.Read())
                    {
                        // Keys ignore case, and when columns share a name only the last value is
                        // kept.
                        var row = new Dictionary<string, object>(columnCount, StringComparer.OrdinalIgnoreCase);
                        for (var i = 0; i < columnCount; i++)
                        {
                            var value = reader.GetValue(i);
                            row[reader.GetName(i)] = value is DBNull ? null : value;
                        }

                        rows.Add(row);
                    }

                    watch.Stop();
                    // Reached only when reading succeeds, so a failing query leaves the previous
                    // call's diagnostics in place.
                    this.diagnostics = new DbDataManagerDiagnostics(columnCount, rows.Count, watch.Elapsed);
                }
            }

            return rows;
        }

        public DbDataManagerDiagnostics GetDiagnostics()
        {
            return this.diagnostics;
        }

        public void Dispose()
        {
            this.disposed = true;
        }
    }
}
