/*
 * Keeps each value with an absolute UTC expiry in a concurrent dictionary whose keys compare by
 * case-sensitive ordinal rules. Set overwrites any earlier value, and TryGet checks the expiry
 * before the type. An entry that is never read again stays in memory after it expires.
 */
using System.Collections.Concurrent;

namespace RENLEREN.Core.Objects.Shared.Caching
{
    /// <summary>
    /// A thread-safe in-memory cache; expired entries are dropped when they are read.
    /// </summary>
    internal sealed class MemoryCache : ICache
    {
        private readonly ConcurrentDictionary<string, Entry> entries =
            new ConcurrentDictionary<string, Entry>(StringComparer.Ordinal);

        public bool TryGet<T>(string key, out T value)
        {
            Guard.Argument(key, nameof(key)).Against.Null();

            value = default;
            if (!this.entries.TryGetValue(key, out var entry))
                return false;

            // An entry counts as expired from exactly its Expires time, so one set with a zero
            // expiration is already expired on the next read.
            if (entry.Expires <= DateTime.UtcNow)
            {
                // Removes this entry only, not a newer one set meanwhile under the same key.
                this.entries.TryRemove(new KeyValuePair<string, Entry>(key, entry));
                return false;
            }

            // A value of another type, or a stored null, returns false but the entry stays, so a
            // later TryGet with the right type still finds it.
            if (entry.Value is T typed)
            {
                value = typed;
                return true;
            }

            return false;
        }

        public void Set(string key, object value, TimeSpan expiration)
        {
            Guard.Argument(key, nameof(key)).Against.Null();

            // With a negative expiration the entry expires before it can be read. An expiration
            // that takes the time past DateTime.MaxValue throws.
            this.entries[key] = new Entry(value, DateTime.UtcNow + expiration);
        }

        private sealed class Entry
        {
            public Entry(object value, DateTime expires)
            {
                this.Value = value;
                this.Expires = expires;
            }

            public object Value { get; }

            public DateTime Expires { get; }
        }
    }
}
