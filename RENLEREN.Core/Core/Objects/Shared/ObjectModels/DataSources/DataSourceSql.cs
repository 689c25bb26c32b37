namespace RENLEREN.Core.Objects.Shared.ObjectModels.DataSources
{
    /// <summary>
    /// The SQL text of a database data source.
    /// </summary>
    public class DataSourceSql
    {
        public string Text { get; set; }
    }
}
