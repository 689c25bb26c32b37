/*
 * Converts MessageContentMixed to and from JSON with camel-case names, enums as their names and
 * null members left out, relying on MessageContentConverter to pick each content's class from its
 * type property.
 */
using JsonNet.ContractResolvers;
using RENLEREN.Core.Objects.MessageBots.Contents;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters;
using RENLEREN.Core.Objects.Shared.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization
{
    public class MessageContentMixedSerializer : IJsonSerializer<MessageContentMixed>
    {
        public MessageContentMixedSerializer()
        {
        }

        public MessageContentMixed Deserialize(string text)
        {
            // Null or empty text gives null; a null object likewise serializes to null.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<MessageContentMixed>(text, CreateSettings());
            }
            catch (Exception e)
            {
                // An unknown or missing content type surfaces here as the wrapped
                // JsonSerializationException, with the input text attached.
                throw new JsonDeserializationException("JSON deserialization exception.", text, e);
            }
        }

        public string Serialize(MessageContentMixed obj)
        {
            if (obj is null)
            {
                return null;
            }

            // Each content is written with its runtime class's members.
            return JsonConvert.SerializeObject(obj, CreateSettings());
        }

        private JsonSerializerSettings CreateSettings()
        {
            // Camel-case naming keeps the key MessageContentConverter looks for as "type",
            // matching its map.
            return new JsonSerializerSettings()
            {
#pragma warning disable CS0618 // O tipo ou membro é obsoleto
                ContractResolver = new PrivateSetterContractResolver()
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
#pragma warning restore CS0618 // O tipo ou membro é obsoleto
                NullValueHandling = NullValueHandling.Ignore,
                Converters =
                {
                    new StringEnumConverter(),
                    new MessageContentConverter()
                }
            };
        }
    }
}
