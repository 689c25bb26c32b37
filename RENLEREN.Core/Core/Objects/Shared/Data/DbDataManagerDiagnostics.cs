namespace RENLEREN.Core.Objects.Shared.Data
{
    /// <summary>
    /// What the last query of a data manager returned and how long it took.
    /// </summary>
    public class DbDataManagerDiagnostics
    {
        public DbDataManagerDiagnostics(int columnCount, int rowCount, TimeSpan elapsedTime)
        {
            this.ColumnCount = columnCount;
            this.RowCount = rowCount;
            this.ElapsedTime = elapsedTime;
        }

        public int ColumnCount { get; }

        public int RowCount { get; }

        public TimeSpan ElapsedTime { get; }
    }
}
