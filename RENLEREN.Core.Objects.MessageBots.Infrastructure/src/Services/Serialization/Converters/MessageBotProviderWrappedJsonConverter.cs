/*
 * Reads and writes message providers wrapped in an outer object whose property name names the
 * provider type and whose value holds its members. Reading takes the first property whose name
 * MessageProviderFactories resolves and ignores the rest; writing adds a Type member to the inner
 * object and wraps it under the name-adjusted type.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters
{
    public class MessageBotProviderWrappedJsonConverter : JsonConverter<IMessageProvider>
    {
        private const string TypePropertyName = nameof(IMessageProvider.Type);

        public MessageBotProviderWrappedJsonConverter()
        {
        }

        public override IMessageProvider ReadJson(JsonReader reader, Type objectType, IMessageProvider existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException($"Invalid token type '{reader}'.");
            }

            // If no property name resolves, the passed-in value, possibly null, is returned
            // untouched.
            foreach (var property in JObject.Load(reader).Properties())
            {
                var providerType = MessageProviderFactories.GetProviderType(property.Name);
                if (providerType != null)
                {
                    if (existingValue is null)
                    {
                        var contract = serializer.ContractResolver.ResolveContract(providerType);
                        existingValue = contract.DefaultCreator() as IMessageProvider;
                    }

                    serializer.Populate(property.Value.CreateReader(), existingValue);
                    break;
                }
            }

            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, IMessageProvider value, JsonSerializer serializer)
        {
            // Dropping this converter keeps FromObject from recursing into it while the outer
            // settings still apply.
            var jsonSerializer = serializer.Without(this);

            var namingStrategy = (serializer.ContractResolver as DefaultContractResolver)?.NamingStrategy;
            // The wrapper key is the Type value run through the naming strategy, so under camel
            // case a value "SomeProvider" becomes "someProvider".
            var jName = namingStrategy?.GetPropertyName(value.Type, false) ?? value.Type;
            var jTypeName = namingStrategy?.GetPropertyName(TypePropertyName, false) ?? TypePropertyName;
            var jobj = JObject.FromObject(value, jsonSerializer);
            if (!jobj.ContainsKey(jTypeName))
            {
                // AddFirst puts Type ahead of the provider's own members.
                jobj.AddFirst(new JProperty(jTypeName, new JValue(value.Type)));
            }
            jobj = new JObject(new JProperty(jName, jobj));

            serializer.Serialize(writer, jobj);
        }
    }
}
