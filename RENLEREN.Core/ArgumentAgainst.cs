using System.Collections;

namespace RENLEREN
{
    /// <summary>
    /// The rules an argument is checked against; each rule throws on violation and returns this
    /// object so rules chain.
    /// </summary>
    public readonly struct ArgumentAgainst<T>
    {
        public ArgumentAgainst(T value, string name)
        {
            Value = value;
            Name = name;
        }

        public T Value { get; }

        public string Name { get; }

        /// <summary>
        /// Rejects null.
        /// </summary>
        public ArgumentAgainst<T> Null(string msg = null)
        {
            if (Value is null)
                throw msg is null ? new ArgumentNullException(Name) : new ArgumentNullException(Name, msg);

            return this;
        }

        /// <summary>
        /// Rejects null, an empty string and any collection without items.
        /// </summary>
        public ArgumentAgainst<T> NullOrEmpty(string msg = null)
        {
            Null(msg);

            bool empty = Value switch
            {
                string s => s.Length == 0,
                ICollection c => c.Count == 0,
                IEnumerable e => !HasItems(e),
                _ => false
            };

            if (empty)
                throw new ArgumentException(msg ?? "Value cannot be empty.", Name);

            return this;
        }

        /// <summary>
        /// Rejects default(T): null for reference types, the zero value for structs (Guid.Empty,
        /// a default UpgradeCode).
        /// </summary>
        public ArgumentAgainst<T> Default(string msg = null)
        {
            if (Value is null)
                throw msg is null ? new ArgumentNullException(Name) : new ArgumentNullException(Name, msg);

            if (EqualityComparer<T>.Default.Equals(Value, default))
                throw new ArgumentException(msg ?? "Value cannot be the default value.", Name);

            return this;
        }

        private static bool HasItems(IEnumerable items)
        {
            IEnumerator enumerator = items.GetEnumerator();
            try
            {
                return enumerator.MoveNext();
            }
            finally
            {
                (enumerator as IDisposable)?.Dispose();
            }
        }
    }
}
