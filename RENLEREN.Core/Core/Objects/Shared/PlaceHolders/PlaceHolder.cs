using System.Globalization;
using System.Text.RegularExpressions;

namespace RENLEREN.Core.Objects.Shared.PlaceHolders
{
    /// <summary>
    /// A named value that texts refer to with a token: {{Name}} for a parameter or {{DataSource.Member}} for a data-source member.
    /// </summary>
    public class PlaceHolder
    {
        private const string NamePattern = @"[A-Za-z0-9_]+(?:\.[A-Za-z0-9_]+)?";

        /// <summary>
        /// Finds every token inside a text; group 1 is the name.
        /// </summary>
        internal static readonly Regex TokenRegex = new Regex(@"\{\{(" + NamePattern + @")\}\}", RegexOptions.Compiled);

        private static readonly Regex WholeTokenRegex = new Regex(@"^\{\{(" + NamePattern + @")\}\}$", RegexOptions.Compiled);

        public PlaceHolder(string name, object value, DataType dataType)
        {
            Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

            this.Name = name;
            this.Value = value;
            this.DataType = dataType;
        }

        public string Name { get; }

        public object Value { get; }

        public DataType DataType { get; }

        /// <summary>
        /// The token that refers to this placeholder in a text.
        /// </summary>
        public string Token => "{{" + this.Name + "}}";

        /// <summary>
        /// True when the whole trimmed text is one placeholder token.
        /// </summary>
        public static bool Is(string text) => TryParseName(text, out _);

        /// <summary>
        /// Reads the name out of a text that is, once trimmed, one placeholder token.
        /// </summary>
        public static bool TryParseName(string text, out string name)
        {
            name = null;
            if (text == null)
                return false;

            var match = WholeTokenRegex.Match(text.Trim());
            if (!match.Success)
                return false;

            name = match.Groups[1].Value;
            return true;
        }

        /// <summary>
        /// The invariant text of a value: empty for null, dates as yyyy-MM-dd (with the time when it is not midnight).
        /// </summary>
        internal static string FormatValue(object value)
        {
            switch (value)
            {
                case null:
                case DBNull:
                    return string.Empty;
                case string text:
                    return text;
                case DateTime date:
                    return date.TimeOfDay == TimeSpan.Zero
                        ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                        : date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        public override string ToString() => this.Token;
    }
}
