namespace RENLEREN.Core.Objects.Shared.ObjectModels.DataSources
{
    /// <summary>
    /// A named source of rows: its members (columns) and the database query that gives them.
    /// </summary>
    public class DataSource
    {
        public string Name { get; set; }

        public List<DataSourceMember> Members { get; set; } = new List<DataSourceMember>();

        public DataSourceDataBase DB { get; set; }
    }
}
