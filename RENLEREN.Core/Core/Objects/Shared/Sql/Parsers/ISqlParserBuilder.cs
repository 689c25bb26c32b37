using RENLEREN.Core.Objects.Shared.PlaceHolders;

namespace RENLEREN.Core.Objects.Shared.Sql.Parsers
{
    /// <summary>
    /// Chooses the steps of a SQL parser: pre-execution conditions first, then placeholder evaluation.
    /// </summary>
    public interface ISqlParserBuilder
    {
        /// <summary>
        /// Keeps each /*IF {{Name}}*/ … /*END IF*/ block when the mark has a non-empty value and drops it otherwise.
        /// </summary>
        ISqlParserBuilder UsePreExecutionConditions(PlaceHolderCollection marks);

        /// <summary>
        /// Replaces each {{…}} token with its mark's value as a SQL literal; with throwOnUnknown an unknown token is an error,
        /// otherwise it stays as it is.
        /// </summary>
        ISqlParserBuilder UseEvaluator(PlaceHolderCollection marks, bool throwOnUnknown);

        ISqlParser Build();
    }
}
