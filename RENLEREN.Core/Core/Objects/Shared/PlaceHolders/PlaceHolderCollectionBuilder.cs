using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;

namespace RENLEREN.Core.Objects.Shared.PlaceHolders
{
    /// <summary>
    /// Builds a placeholder collection from a data-source row: one {{DataSource.Member}} placeholder per member.
    /// </summary>
    public class PlaceHolderCollectionBuilder
    {
        private readonly List<PlaceHolder> items = new List<PlaceHolder>();

        /// <summary>
        /// Each declared member takes the row's value of the same column (matched exactly, then ignoring case; null when absent).
        /// A data source that declares no members gives one placeholder per column of the row.
        /// </summary>
        public void SetDataSource(DataSource dataSource, IDictionary<string, object> row)
        {
            Guard.Argument(dataSource, nameof(dataSource)).Against.Null();
            Guard.Argument(row, nameof(row)).Against.Null();

            if (dataSource.Members != null && dataSource.Members.Any())
            {
                foreach (var member in dataSource.Members)
                {
                    this.items.Add(PlaceHolderFactory.DataSourceMember(dataSource.Name, member.Name, GetColumn(row, member.Name), member.DataType));
                }
            }
            else
            {
                foreach (var column in row)
                {
                    this.items.Add(PlaceHolderFactory.DataSourceMember(dataSource.Name, column.Key, column.Value, default(DataType)));
                }
            }
        }

        public PlaceHolderCollection Build()
        {
            return new PlaceHolderCollection(this.items);
        }

        private static object GetColumn(IDictionary<string, object> row, string name)
        {
            if (row.TryGetValue(name, out var value))
                return value;

            return row.FirstOrDefault(c => string.Equals(c.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }
    }
}
