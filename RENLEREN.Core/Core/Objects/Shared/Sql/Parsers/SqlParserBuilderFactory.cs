namespace RENLEREN.Core.Objects.Shared.Sql.Parsers
{
    /// <summary>
    /// Creates builders of the placeholder-aware SQL parser.
    /// </summary>
    public class SqlParserBuilderFactory : ISqlParserBuilderFactory
    {
        public ISqlParserBuilder Create()
        {
            return new SqlParserBuilder();
        }
    }
}
