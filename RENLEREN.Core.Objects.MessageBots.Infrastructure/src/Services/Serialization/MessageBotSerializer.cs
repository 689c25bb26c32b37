/*
 * Converts a MessageBot to and from JSON with camel-case names, enums as their names and null
 * members left out, while message providers are stored wrapped under their type name by
 * MessageBotProviderWrappedJsonConverter.
 */
using RENLEREN.Core.Objects.Infrastructure.Serialization.Converters;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters;
using RENLEREN.Core.Objects.Shared.Serialization;
using JsonNet.ContractResolvers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization
{
    public class MessageBotSerializer : IJsonSerializer<MessageBot>
    {
        public MessageBot Deserialize(string text)
        {
            // Null or empty text gives null; a null bot likewise serializes to null rather than
            // the text "null".
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<MessageBot>(text, CreateSettings());
            }
            catch (Exception e)
            {
                // Any failure is rethrown as JsonDeserializationException carrying the input text
                // and the original exception.
                throw new JsonDeserializationException("JSON deserialization exception.", text, e);
            }
        }

        public string Serialize(MessageBot obj)
        {
            if (obj is null)
            {
                return null;
            }

            return JsonConvert.SerializeObject(obj, CreateSettings());
        }

        /// <summary>
        /// Newtonsoft uses the first listed converter whose CanConvert accepts a type, so converter
        /// order matters where two could handle the same type.
        /// </summary>
        private JsonSerializerSettings CreateSettings()
        {
            // Settings are rebuilt on every call.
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
                    new UpgradeCodeConverter(),
                    new MultilineTextConverter(),
                    new Converters.MessageBotProviderWrappedJsonConverter()
                }
            };
        }
    }
}
