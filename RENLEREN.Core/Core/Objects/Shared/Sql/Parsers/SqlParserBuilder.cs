/*
 * Stores the marks of each step for SqlParser. Calling a step again replaces its marks, and a step
 * never called leaves its marks null, so the built parser skips that pass. Build can be called
 * more than once, and each parser it returns shares the same mark collections.
 */
using RENLEREN.Core.Objects.Shared.PlaceHolders;

namespace RENLEREN.Core.Objects.Shared.Sql.Parsers
{
    /// <summary>
    /// Collects the marks of each step and builds the parser.
    /// </summary>
    internal class SqlParserBuilder : ISqlParserBuilder
    {
        private PlaceHolderCollection conditionMarks;
        private PlaceHolderCollection evaluatorMarks;
        /// <summary>
        /// Matters only when UseEvaluator was called; otherwise it stays false and has no effect.
        /// </summary>
        private bool throwOnUnknown;

        public ISqlParserBuilder UsePreExecutionConditions(PlaceHolderCollection marks)
        {
            Guard.Argument(marks, nameof(marks)).Against.Null();

            this.conditionMarks = marks;
            return this;
        }

        public ISqlParserBuilder UseEvaluator(PlaceHolderCollection marks, bool throwOnUnknown)
        {
            Guard.Argument(marks, nameof(marks)).Against.Null();

            this.evaluatorMarks = marks;
            this.throwOnUnknown = throwOnUnknown;
            return this;
        }

        public ISqlParser Build()
        {
            return new SqlParser(this.conditionMarks, this.evaluatorMarks, this.throwOnUnknown);
        }
    }
}
