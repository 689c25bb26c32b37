/*
 * Reads and writes message providers as one flat JSON object carrying a Type property that names
 * the concrete provider. Reading looks that property up under the serializer's naming strategy,
 * resolves the class through MessageProviderFactories, creates it with the contract's default
 * constructor unless an instance was passed in, and fills it from the whole object. Writing
 * serializes the provider and adds Type when the output lacks it.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters
{
    public class MessageBotProviderFlatJsonConverter : JsonConverter<IMessageProvider>
    {
        private const string TypePropertyName = nameof(IMessageProvider.Type);

        public MessageBotProviderFlatJsonConverter()
        {
        }

        public override IMessageProvider ReadJson(JsonReader reader, Type objectType, IMessageProvider existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException($"Invalid token type '{reader}'.");
            }

            var jobj = JObject.Load(reader);
            var jTypeName = TypePropertyName;
            if (serializer.ContractResolver is DefaultContractResolver contractResolver)
            {
                // With CamelCaseNamingStrategy the key becomes "type"; without a
                // DefaultContractResolver the name "Type" is used unchanged.
                jTypeName = contractResolver.NamingStrategy?.GetPropertyName(jTypeName, false) ?? jTypeName;
            }
            // A Type holding an object or array is reported as missing too; a JSON null passes
            // here and fails the next check.
            if (!(jobj.GetValue(jTypeName) is JValue typeProperty))
            {
                throw new JsonSerializationException($"'{TypePropertyName}' property not found.");
            }

            var typeName = typeProperty.Value?.ToString();
            if (string.IsNullOrEmpty(typeName))
            {
                throw new JsonSerializationException("Message provider not specificed.");
            }
            var providerType = MessageProviderFactories.GetProviderType(typeName);
            if (existingValue is null)
            {
                var contract = serializer.ContractResolver.ResolveContract(providerType);
                existingValue = contract.DefaultCreator() as IMessageProvider;
            }

            serializer.Populate(jobj.CreateReader(), existingValue);

            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, IMessageProvider value, JsonSerializer serializer)
        {
            // The fresh serializer copies only the contract resolver, so none of the outer
            // converters, this one included, and no settings such as null handling apply to the
            // provider's members.
            var jsonSerializer = new JsonSerializer()
            {
                ContractResolver = serializer.ContractResolver
            };

            var jobj = JObject.FromObject(value, jsonSerializer);
            var jTypeName = (serializer.ContractResolver as DefaultContractResolver)?.NamingStrategy?.GetPropertyName(TypePropertyName, false) ?? TypePropertyName;
            if (!jobj.ContainsKey(jTypeName))
            {
                jobj.Add(jTypeName, new JValue(value.Type));
            }

            jobj.WriteTo(writer);
        }
    }
}
