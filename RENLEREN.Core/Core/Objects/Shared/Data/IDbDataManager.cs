namespace RENLEREN.Core.Objects.Shared.Data
{
    /// <summary>
    /// Runs queries and reports on the last one.
    /// </summary>
    public interface IDbDataManager : IDisposable
    {
        /// <summary>
        /// Runs the query and returns its rows (at most maxRows when given) as column name to value, DBNull as null.
        /// </summary>
        IEnumerable<IDictionary<string, object>> SelectAll(string sql, int? maxRows = null);

        /// <summary>
        /// The column count, row count and elapsed time of the last SelectAll.
        /// </summary>
        DbDataManagerDiagnostics GetDiagnostics();
    }
}
