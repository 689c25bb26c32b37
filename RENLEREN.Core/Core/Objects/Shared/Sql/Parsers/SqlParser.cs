/*
 * Prepares SQL in two passes with a fixed order. Condition blocks are kept or dropped first, so
 * tokens inside a dropped block are never evaluated and cannot cause an unknown-placeholder error.
 * The tokens that remain are then written as SQL literals. A pass whose marks are null is skipped.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using RENLEREN.Core.Objects.Shared.PlaceHolders;

namespace RENLEREN.Core.Objects.Shared.Sql.Parsers
{
    /// <summary>
    /// Resolves pre-execution conditions, then writes each placeholder token as a SQL literal.
    /// </summary>
    internal class SqlParser : ISqlParser
    {
        /// <summary>
        /// An innermost /*IF {{Name}}*/ … /*END IF*/ block (its body holds no other IF), so nested blocks resolve inside out.
        /// </summary>
        private static readonly Regex ConditionRegex = new Regex(
            @"/\*\s*IF\s+(\{\{[^}]*\}\})\s*\*/((?:(?!/\*\s*IF\s).)*?)/\*\s*END\s+IF\s*\*/",
            RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// The two collections may differ, so a block's condition and the values written into the
        /// SQL can come from different marks.
        /// </summary>
        private readonly PlaceHolderCollection conditionMarks;
        private readonly PlaceHolderCollection evaluatorMarks;
        private readonly bool throwOnUnknown;

        public SqlParser(PlaceHolderCollection conditionMarks, PlaceHolderCollection evaluatorMarks, bool throwOnUnknown)
        {
            this.conditionMarks = conditionMarks;
            this.evaluatorMarks = evaluatorMarks;
            this.throwOnUnknown = throwOnUnknown;
        }

        public string Parse(string sql)
        {
            if (string.IsNullOrEmpty(sql))
                return sql;

            if (this.conditionMarks != null)
                sql = this.ApplyConditions(sql);

            if (this.evaluatorMarks != null)
                sql = this.Evaluate(sql);

            return sql;
        }

        private string ApplyConditions(string sql)
        {
            string previous;
            do
            {
                previous = sql;
                sql = ConditionRegex.Replace(sql, match => this.HasValue(match.Groups[1].Value) ? match.Groups[2].Value : string.Empty);
            }
            while (sql != previous);

            return sql;
        }

        private bool HasValue(string token)
        {
            // Null, DBNull and empty text count as unset, while 0 and false count as set because
            // they format to "0" and "False".
            return this.conditionMarks.TryGet(token, out var item)
                && !string.IsNullOrEmpty(PlaceHolder.FormatValue(item.Value));
        }

        private string Evaluate(string sql)
        {
            return PlaceHolder.TokenRegex.Replace(sql, match =>
            {
                if (this.evaluatorMarks.TryGet(match.Groups[1].Value, out var item))
                    return ToLiteral(item.Value);

                // An unknown token left in the SQL would reach the database, so throwOnUnknown
                // turns it into an error here.
                if (this.throwOnUnknown)
                    throw new InvalidOperationException($"The SQL refers to the unknown placeholder {match.Value}.");

                return match.Value;
            });
        }

        /// <summary>
        /// NULL for null; numbers and booleans unquoted; dates as quoted ISO-8601; anything else as a quoted string with ' doubled.
        /// </summary>
        internal static string ToLiteral(object value)
        {
            switch (value)
            {
                case null:
                case DBNull:
                    return "NULL";
                case bool flag:
                    return flag ? "TRUE" : "FALSE";
                // The invariant culture keeps 1.5 as 1.5 and not 1,5.
                case byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case DateTime date:
                    // The "o" format keeps fractional seconds and the offset or kind marker, so
                    // the value round-trips.
                    return Quote(date.ToString("o", CultureInfo.InvariantCulture));
                case DateTimeOffset date:
                    return Quote(date.ToString("o", CultureInfo.InvariantCulture));
                default:
                    return Quote(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Doubling quotes turns it's into 'it''s', so the text stays one literal.
        /// </summary>
        private static string Quote(string text) => "'" + text.Replace("'", "''") + "'";
    }
}
