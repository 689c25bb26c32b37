using System.Collections.Concurrent;

namespace RENLEREN.Core.Objects.Shared.Caching
{
    /// <summary>
    /// In-memory caches kept by name for the life of the provider; thread-safe.
    /// </summary>
    public class MemoryCacheProvider : ICacheProvider
    {
        private readonly ConcurrentDictionary<string, MemoryCache> caches =
            new ConcurrentDictionary<string, MemoryCache>(StringComparer.Ordinal);

        public ICache Get(string cacheName)
        {
            Guard.Argument(cacheName, nameof(cacheName)).Against.NullOrWhiteSpace();

            return this.caches.GetOrAdd(cacheName, _ => new MemoryCache());
        }
    }
}
