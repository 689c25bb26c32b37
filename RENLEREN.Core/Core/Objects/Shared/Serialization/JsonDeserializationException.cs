namespace RENLEREN.Core.Objects.Shared.Serialization
{
    /// <summary>
    /// JSON that could not be read, kept in Json.
    /// </summary>
    public class JsonDeserializationException : Exception
    {
        public JsonDeserializationException(string message, string json, Exception inner)
            : base(message, inner)
        {
            this.Json = json;
        }

        public string Json { get; }
    }
}
