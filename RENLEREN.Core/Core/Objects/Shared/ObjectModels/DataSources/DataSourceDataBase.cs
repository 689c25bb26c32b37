namespace RENLEREN.Core.Objects.Shared.ObjectModels.DataSources
{
    /// <summary>
    /// The database part of a data source: the connection it runs on and its SQL.
    /// </summary>
    public class DataSourceDataBase
    {
        public string ConnectionId { get; set; }

        public string ConnectionName { get; set; }

        public DataSourceSql Sql { get; set; }
    }
}
