namespace RENLEREN
{
    /// <summary>
    /// The rules that only apply to some argument types (strings, integers, enums).
    /// </summary>
    public static class ArgumentAgainstExtensions
    {
        /// <summary>
        /// Rejects null, an empty string and a string of white space only.
        /// </summary>
        public static ArgumentAgainst<string> NullOrWhiteSpace(this ArgumentAgainst<string> against, string msg = null)
        {
            against.Null(msg);

            if (string.IsNullOrWhiteSpace(against.Value))
                throw new ArgumentException(msg ?? "Value cannot be empty or white space.", against.Name);

            return against;
        }

        /// <summary>
        /// Rejects a string whose length is not exactly the given length; null passes.
        /// </summary>
        public static ArgumentAgainst<string> ExactLengthViolation(this ArgumentAgainst<string> against, int length)
        {
            if (against.Value is not null && against.Value.Length != length)
                throw new ArgumentException($"Value must have exactly {length} characters.", against.Name);

            return against;
        }

        /// <summary>
        /// Rejects a string that is not a single keyword: letters, digits and underscores, not
        /// starting with a digit. Null passes.
        /// </summary>
        public static ArgumentAgainst<string> KeywordViolation(this ArgumentAgainst<string> against)
        {
            string value = against.Value;

            if (value is null)
                return against;

            bool valid = value.Length > 0
                && !char.IsDigit(value[0])
                && value.All(c => char.IsLetterOrDigit(c) || c == '_');

            if (!valid)
                throw new ArgumentException("Value must be a single keyword of letters, digits and underscores, not starting with a digit.", against.Name);

            return against;
        }

        /// <summary>
        /// Rejects an enum value that is not one of the declared members.
        /// </summary>
        public static ArgumentAgainst<T> Undefined<T>(this ArgumentAgainst<T> against) where T : struct, Enum
        {
            if (!Enum.IsDefined(against.Value))
                throw new ArgumentOutOfRangeException(against.Name, against.Value, $"Value is not defined in {typeof(T).Name}.");

            return against;
        }

        /// <summary>
        /// Rejects zero.
        /// </summary>
        public static ArgumentAgainst<int> Zero(this ArgumentAgainst<int> against)
        {
            if (against.Value == 0)
                throw new ArgumentOutOfRangeException(against.Name, against.Value, "Value cannot be zero.");

            return against;
        }

        /// <summary>
        /// Rejects a negative value.
        /// </summary>
        public static ArgumentAgainst<int> Negative(this ArgumentAgainst<int> against)
        {
            if (against.Value < 0)
                throw new ArgumentOutOfRangeException(against.Name, against.Value, "Value cannot be negative.");

            return against;
        }
    }
}
