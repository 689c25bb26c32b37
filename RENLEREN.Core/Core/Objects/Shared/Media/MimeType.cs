/*
 * Parses media-type text into a lower-cased type and subtype, dropping any parameters after a
 * semicolon and checking both halves against a fixed character pattern. Parse throws, TryParse
 * reports failure and ParseOrDefault falls back to application/octet-stream, and all three share
 * TryParse. Instances are immutable and equal when type and subtype match; hashing uses the same
 * "type/subtype" text, so equal values hash alike.
 */
using System.Text.RegularExpressions;

namespace RENLEREN.Core.Objects.Shared.Media
{
    /// <summary>
    /// A media type "type/subtype", kept in lower case and compared case-insensitively.
    /// </summary>
    public sealed class MimeType : IEquatable<MimeType>
    {
        /// <summary>
        /// The media type used when a value is missing or malformed.
        /// </summary>
        public static readonly MimeType Default = new MimeType("application", "octet-stream");

        /// <summary>
        /// Each half must start with a lower-case letter or digit, followed by letters, digits or
        /// !#$&amp;^_.+-. Input is lower-cased before matching, so the pattern needs no upper case,
        /// and inner spaces, as in "text/ html", fail.
        /// </summary>
        private static readonly Regex Pattern = new Regex(
            @"^(?<type>[a-z0-9][a-z0-9!#$&^_.+-]*)/(?<subtype>[a-z0-9][a-z0-9!#$&^_.+-]*)$",
            RegexOptions.CultureInvariant);

        private MimeType(string type, string subType)
        {
            this.Type = type;
            this.SubType = subType;
        }

        public string Type { get; }

        public string SubType { get; }

        /// <summary>
        /// Parses "type/subtype"; parameters after ';' (e.g. charset) are dropped. Throws FormatException on a malformed value.
        /// </summary>
        public static MimeType Parse(string value)
        {
            Guard.Argument(value, nameof(value)).Against.Null();

            if (!TryParse(value, out var mimeType))
                throw new FormatException($"'{value}' is not a valid MIME type.");

            return mimeType;
        }

        /// <summary>
        /// Parses "type/subtype", or gives application/octet-stream when the value is null or malformed.
        /// </summary>
        public static MimeType ParseOrDefault(string value)
        {
            return TryParse(value, out var mimeType) ? mimeType : Default;
        }

        public static bool TryParse(string value, out MimeType mimeType)
        {
            mimeType = null;
            if (value == null)
                return false;

            var separator = value.IndexOf(';');
            // " Text/HTML; charset=utf-8" becomes "text/html": the text is cut at the first
            // semicolon, then trimmed and lower-cased.
            var essence = (separator >= 0 ? value.Substring(0, separator) : value).Trim().ToLowerInvariant();

            var match = Pattern.Match(essence);
            if (!match.Success)
                return false;

            mimeType = new MimeType(match.Groups["type"].Value, match.Groups["subtype"].Value);
            return true;
        }

        public override string ToString()
        {
            return this.Type + "/" + this.SubType;
        }

        public bool Equals(MimeType other)
        {
            return other is not null
                && string.Equals(this.Type, other.Type, StringComparison.OrdinalIgnoreCase)
                && string.Equals(this.SubType, other.SubType, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as MimeType);
        }

        /// <summary>
        /// Hashing the lower-case text keeps hash codes consistent with the case-insensitive
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.ToString());
        }

        public static bool operator ==(MimeType left, MimeType right)
        {
            // Handles null on either side, so two nulls compare equal and a null left operand does
            // not throw.
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(MimeType left, MimeType right)
        {
            return !(left == right);
        }

        /// <summary>
        /// A null MimeType converts to a null string rather than throwing.
        /// </summary>
        public static implicit operator string(MimeType mimeType)
        {
            return mimeType?.ToString();
        }
    }
}
