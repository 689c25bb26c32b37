/*
 * Chooses the concrete message content class from a JSON object's type property when reading, and
 * writes contents through the same serializer minus this converter. Reading maps the type text to
 * a class, creates it from its contract unless an instance was supplied, and fills it from the
 * whole object.
 */
using RENLEREN.Core.Objects.MessageBots.Contents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters
{
    internal class MessageContentConverter : JsonConverter<IMessageContent>
    {
        private const string TypePropertyName = "type";

        /// <summary>
        /// Keys are compared case-sensitively with the default comparer, so "Text" is rejected.
        /// </summary>
        private static readonly IDictionary<string, Type> map = new Dictionary<string, Type>()
        {
            { "text", typeof(MessageContentText) },
            { "template", typeof(MessageContentTemplate) },
            { "location", typeof(MessageContentLocation) }
        };

        public override IMessageContent ReadJson(JsonReader reader, Type objectType, IMessageContent existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException($"Invalid token type '{reader}'.");
            }

            var jobj = JObject.Load(reader);
            var jTypeName = TypePropertyName;
            if (serializer.ContractResolver is DefaultContractResolver contractResolver)
            {
                // Camel case leaves "type" unchanged; other naming strategies may rename the key
                // that is looked up.
                jTypeName = contractResolver.NamingStrategy?.GetPropertyName(jTypeName, false) ?? jTypeName;
            }
            if (!(jobj.GetValue(jTypeName) is JValue typeProperty))
            {
                throw new JsonSerializationException($"'{TypePropertyName}' property not found.");
            }

            // A JSON null type has a null Value and falls into the not-specified error.
            var typeName = typeProperty.Value?.ToString();
            if (string.IsNullOrEmpty(typeName))
            {
                throw new JsonSerializationException("ZenAPI content type not specificed.");
            }

            // Unknown type names throw here instead of yielding a placeholder.
            if (!map.TryGetValue(typeName, out var providerType))
            {
                throw new JsonSerializationException("Invalid ZenAPI content type: " + typeName);
            }

            // A supplied instance is filled in place even when its class differs from the one the
            // JSON names.
            if (existingValue is null)
            {
                var contract = serializer.ContractResolver.ResolveContract(providerType);
                existingValue = contract.DefaultCreator() as IMessageContent;
            }

            serializer.Populate(jobj.CreateReader(), existingValue);

            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, IMessageContent value, JsonSerializer serializer)
        {
            // A serializer without this converter writes the content, so the same value does not
            // pick it again.
            serializer.Without(this).Serialize(writer, value);
        }
    }
}
