namespace RENLEREN.Core.Objects.Shared.Caching
{
    /// <summary>
    /// A cache of values by key, each kept until its expiration.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// True with the value when the key holds an unexpired value of type T.
        /// </summary>
        bool TryGet<T>(string key, out T value);

        /// <summary>
        /// Stores the value under the key for the given time, replacing any earlier value.
        /// </summary>
        void Set(string key, object value, TimeSpan expiration);
    }
}
