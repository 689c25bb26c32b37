namespace RENLEREN.Core.Objects.Shared.Caching
{
    /// <summary>
    /// Gives named caches; the same name gives the same cache.
    /// </summary>
    public interface ICacheProvider
    {
        ICache Get(string cacheName);
    }
}
