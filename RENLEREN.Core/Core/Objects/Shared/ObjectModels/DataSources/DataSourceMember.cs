namespace RENLEREN.Core.Objects.Shared.ObjectModels.DataSources
{
    /// <summary>
    /// A column of a data source and its data type.
    /// </summary>
    public class DataSourceMember
    {
        public string Name { get; set; }

        public DataType DataType { get; set; }
    }
}
