/*
 * Converts EmailMessageSettings to and from JSON text with camel-case names, enums as their names,
 * addresses as plain strings and null members left out. Every call builds its own settings, so no
 * serializer state is shared between calls.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization.Converters;
using RENLEREN.Core.Objects.Shared.Serialization;
using JsonNet.ContractResolvers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization
{
    public class EmailProviderSettingsSerializer : IJsonSerializer<EmailMessageSettings>
    {
        public EmailMessageSettings Deserialize(string json)
        {
            // Null or empty text gives null rather than an error; Serialize likewise returns null
            // for a null object instead of the text "null".
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<EmailMessageSettings>(json, CreateSettings());
            }
            catch (Exception e)
            {
                // Every failure, including a parse error from a converter, is rethrown with the
                // input JSON attached and the original exception as cause.
                throw new JsonDeserializationException("JSON deserialization exception.", json, e);
            }
        }

        public string Serialize(EmailMessageSettings obj)
        {
            if (obj is null)
            {
                return null;
            }

            // Serialization errors are not wrapped.
            return JsonConvert.SerializeObject(obj, CreateSettings());
        }

        private JsonSerializerSettings CreateSettings()
        {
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
                    new MessageInfoAddressConverter()
                }
            };
        }
    }
}
