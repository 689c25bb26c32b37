/*
 * Converts ZenAPI webhook message models to and from camel-case JSON, leaving out null members and
 * letting ZenAPIMessageContentConverter resolve each content by its type property.
 */
using JsonNet.ContractResolvers;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.Shared.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.Serialization
{
    public class ZenAPIWebHookMessageSerializer : IJsonSerializer<ZenAPIWebHookMessageServiceModel>
    {
        public ZenAPIWebHookMessageServiceModel Deserialize(string json)
        {
            // Null or empty text gives null; a null model likewise serializes to null.
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<ZenAPIWebHookMessageServiceModel>(json, CreateSettings());
            }
            catch (Exception e)
            {
                // Any failure is rethrown as JsonDeserializationException carrying the input JSON
                // and the original exception.
                throw new JsonDeserializationException("JSON deserialization exception.", json, e);
            }
        }

        public string Serialize(ZenAPIWebHookMessageServiceModel obj)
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
            // No StringEnumConverter is registered here, unlike the other serializers, so enum
            // values are written as numbers.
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
                    new ZenAPIMessageContentConverter()
                }
            };
        }
    }
}
