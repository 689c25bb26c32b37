/*
 * Insert-or-overwrite helper for string-keyed dictionaries.
 */
namespace RENLEREN.Core.Objects.MessageBots.Utils
{
    internal static class DictionaryUtilities
    {
        /// <summary>
        /// With {"a":1}, SetItem("a", 2) leaves {"a":2} and SetItem("b", 3) adds a second entry;
        /// the ContainsKey check keeps Add from throwing on an existing key.
        /// </summary>
        public static void SetItem<TValue>(IDictionary<string, TValue> dictionary, string key, TValue value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
                return;
            }

            dictionary.Add(key, value);
        }
    }
}
