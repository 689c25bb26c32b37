namespace RENLEREN.Core.Objects.Shared.PlaceHolders
{
    /// <summary>
    /// Creates the placeholders of bot parameters ({{Name}}) and data-source members ({{DataSource.Member}}).
    /// </summary>
    public static class PlaceHolderFactory
    {
        public static PlaceHolder Parameter(string name, object value, DataType dataType)
        {
            return new PlaceHolder(name, value, dataType);
        }

        /// <summary>
        /// A data source without a name gives the bare member name.
        /// </summary>
        public static PlaceHolder DataSourceMember(string dataSourceName, string memberName, object value, DataType dataType)
        {
            var name = string.IsNullOrEmpty(dataSourceName) ? memberName : dataSourceName + "." + memberName;
            return new PlaceHolder(name, value, dataType);
        }
    }
}
