namespace RENLEREN.Core.Objects.Shared.Sql.Parsers
{
    /// <summary>
    /// Creates a builder for a parser that prepares data-source SQL before it runs.
    /// </summary>
    public interface ISqlParserBuilderFactory
    {
        ISqlParserBuilder Create();
    }
}
