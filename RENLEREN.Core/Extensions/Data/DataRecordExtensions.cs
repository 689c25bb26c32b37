/*
 * Reads a column by name: GetValue finds the column's ordinal and maps null or DBNull to
 * default(T). Any other value goes to ConvertTo, which returns the value unchanged when it already
 * fits. When both sides are arrays it builds a new array element by element, and otherwise it
 * falls back to Convert.ChangeType.
 */
using System.Data;

namespace RENLEREN.Extensions.Data
{
    /// <summary>
    /// Reads columns by name: DBNull gives default(T), and numeric, nullable and array values are
    /// converted to the requested type.
    /// </summary>
    public static class DataRecordExtensions
    {
        public static T GetValue<T>(this IDataRecord reader, string column)
        {
            Guard.Argument(reader, nameof(reader)).Against.Null();

            object value = reader.GetValue(reader.GetOrdinal(column));

            // For int this is 0, so a NULL column and a stored 0 read the same.
            if (value is null || value is DBNull)
                return default;

            return (T)ConvertTo(value, typeof(T));
        }

        public static bool IsDBNull(this IDataRecord reader, string column)
        {
            Guard.Argument(reader, nameof(reader)).Against.Null();

            return reader.IsDBNull(reader.GetOrdinal(column));
        }

        private static object ConvertTo(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;

            if (target.IsInstanceOfType(value))
                return value;

            if (target.IsArray && value is Array source)
            {
                Type elementType = target.GetElementType();
                Array result = Array.CreateInstance(elementType, source.Length);

                for (int i = 0; i < source.Length; i++)
                {
                    object item = source.GetValue(i);
                    // Null or DBNull elements become null, which SetValue stores as 0 in a
                    // value-type array such as int[].
                    result.SetValue(item is null || item is DBNull ? null : ConvertTo(item, elementType), i);
                }

                return result;
            }

            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
