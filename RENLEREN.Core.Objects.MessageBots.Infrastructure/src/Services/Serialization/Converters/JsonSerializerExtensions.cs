using Newtonsoft.Json;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters
{
    internal static class JsonSerializerExtensions
    {
        /// <summary>
        /// A serializer with the same resolver, null handling and converters, less the given one, so
        /// a converter can write its value, nested enums and text keeping their formats, without
        /// being picked again for it.
        /// </summary>
        public static JsonSerializer Without(this JsonSerializer serializer, JsonConverter excluded)
        {
            var jsonSerializer = new JsonSerializer()
            {
                ContractResolver = serializer.ContractResolver,
                NullValueHandling = serializer.NullValueHandling
            };

            foreach (var converter in serializer.Converters)
            {
                if (converter != excluded)
                    jsonSerializer.Converters.Add(converter);
            }

            return jsonSerializer;
        }
    }
}
