namespace RENLEREN.Core.Objects.Shared.Sql.Parsers
{
    /// <summary>
    /// Turns a data-source SQL text into the text that is executed.
    /// </summary>
    public interface ISqlParser
    {
        string Parse(string sql);
    }
}
