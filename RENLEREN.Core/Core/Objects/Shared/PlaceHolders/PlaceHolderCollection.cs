using System.Collections;
using System.Globalization;

namespace RENLEREN.Core.Objects.Shared.PlaceHolders
{
    /// <summary>
    /// Placeholders by name (case-insensitive); a later placeholder with the same name replaces the earlier one.
    /// </summary>
    public class PlaceHolderCollection : IEnumerable<PlaceHolder>
    {
        private readonly Dictionary<string, PlaceHolder> items = new Dictionary<string, PlaceHolder>(StringComparer.OrdinalIgnoreCase);

        public PlaceHolderCollection()
        {
        }

        public PlaceHolderCollection(IEnumerable<PlaceHolder> items)
        {
            this.AddRange(items);
        }

        public int Count => this.items.Count;

        public void Add(PlaceHolder item)
        {
            Guard.Argument(item, nameof(item)).Against.Null();

            this.items[item.Name] = item;
        }

        public void AddRange(IEnumerable<PlaceHolder> items)
        {
            Guard.Argument(items, nameof(items)).Against.Null();

            foreach (var item in items)
                this.Add(item);
        }

        /// <summary>
        /// Finds a placeholder by a token text ("{{Name}}") or a bare name ("Name").
        /// </summary>
        public bool TryGet(string placeholder, out PlaceHolder item)
        {
            item = null;
            if (placeholder == null)
                return false;

            if (!PlaceHolder.TryParseName(placeholder, out var name))
                name = placeholder.Trim();

            return this.items.TryGetValue(name, out item);
        }

        /// <summary>
        /// Gets the value of a placeholder (a token text or a bare name) converted to T with the invariant culture.
        /// False when it is unknown, its value is null, or the value cannot be converted.
        /// </summary>
        public bool TryGetValue<T>(string placeholder, out T value)
        {
            value = default(T);

            if (!this.TryGet(placeholder, out var item) || item.Value == null || item.Value is DBNull)
                return false;

            return TryConvert(item.Value, out value);
        }

        private static bool TryConvert<T>(object source, out T value)
        {
            value = default(T);

            if (typeof(T) == typeof(string))
            {
                value = (T)(object)PlaceHolder.FormatValue(source);
                return true;
            }

            if (source is T typed)
            {
                value = typed;
                return true;
            }

            var targetType = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                value = (T)Convert.ChangeType(source, targetType, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return false;
            }
        }

        public IEnumerator<PlaceHolder> GetEnumerator() => this.items.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }
}
