/*
 * Reads ZenAPI message contents from a JSON object whose type property picks one of five known
 * classes, creating the class from its contract unless an instance was supplied and filling it
 * from the whole object. An unrecognized type becomes a ZenAPIUnknownContentServiceModel holding
 * the type name and the raw object text, so it is kept rather than rejected. Writing hands the
 * value to the serializer minus this converter.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.Serialization
{
    internal class ZenAPIMessageContentConverter : JsonConverter<IZenviaContent>
    {
        private const string TypePropertyName = "type";

        /// <summary>
        /// Keys are matched case-sensitively, so "Text" counts as unknown rather than text.
        /// </summary>
        private static readonly IDictionary<string, Type> map = new Dictionary<string, Type>()
        {
            { "text", typeof(ZenAPITextContent) },
            { "template", typeof(ZenAPITemplateContent) },
            { "file", typeof(ZenAPIFileContent) },
            { "location", typeof(ZenAPILocationContent) },
            { "contacts", typeof(ZenAPIContactsContent) }
        };

        public override IZenviaContent ReadJson(JsonReader reader, Type objectType, IZenviaContent existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject)
            {
                throw new JsonSerializationException($"Invalid token type '{reader}'.");
            }

            var jobj = JObject.Load(reader);
            var jTypeName = TypePropertyName;
            if (serializer.ContractResolver is DefaultContractResolver contractResolver)
            {
                jTypeName = contractResolver.NamingStrategy?.GetPropertyName(jTypeName, false) ?? jTypeName;
            }
            // A type holding an object or array is reported as missing; a JSON null passes and
            // fails the not-specified check.
            if (!(jobj.GetValue(jTypeName) is JValue typeProperty))
            {
                throw new JsonSerializationException($"'{TypePropertyName}' property not found.");
            }

            var typeName = typeProperty.Value?.ToString();
            if (string.IsNullOrEmpty(typeName))
            {
                throw new JsonSerializationException("ZenAPI content type not specificed.");
            }

            if (!map.TryGetValue(typeName, out var providerType))
            {
                // JObject.ToString writes the whole object, type included, as indented JSON.
                return new ZenAPIUnknownContentServiceModel(typeName, jobj.ToString());
            }

            // A supplied instance is filled in place even when its class differs from the one the
            // type names.
            if (existingValue is null)
            {
                var contract = serializer.ContractResolver.ResolveContract(providerType);
                existingValue = contract.DefaultCreator() as IZenviaContent;
            }

            serializer.Populate(jobj.CreateReader(), existingValue);

            return existingValue;
        }

        public override void WriteJson(JsonWriter writer, IZenviaContent value, JsonSerializer serializer)
        {
            // A serializer without this converter writes the content, so the same value does not
            // pick it again.
            serializer.Without(this).Serialize(writer, value);
        }
    }
}
