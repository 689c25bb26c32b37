/*
 * Reads and writes JSON, first asking the service provider on every call for an IJsonSerializer<T>
 * of the type and otherwise using Newtonsoft.Json with one settings object built in the
 * constructor. Writing looks up the runtime type of the object, while reading looks up the static
 * T. A serializer registered for a base type is therefore not used when writing a derived
 * instance, because the lookup asks for the exact closed type.
 */
using System.Reflection;
using JsonNet.ContractResolvers;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace RENLEREN.Core.Objects.Shared.Serialization
{
    /// <summary>
    /// JSON through the IJsonSerializer&lt;T&gt; registered for the type when there is one, otherwise Newtonsoft.Json with
    /// camelCase names, non-public setters and parameterless constructors, and nulls left out.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        private readonly IServiceProvider serviceProvider;
        private readonly JsonSerializerSettings settings;

        public JsonSerializer(IServiceProvider serviceProvider)
        {
            Guard.Argument(serviceProvider, nameof(serviceProvider)).Against.Null();

            this.serviceProvider = serviceProvider;
            // Built once and shared by every call, so the contract resolver and its camelCase
            // naming apply the same way to each read and write.
            this.settings = new JsonSerializerSettings
            {
#pragma warning disable CS0618 // The resolver is marked obsolete.
                ContractResolver = new PrivateSetterContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
#pragma warning restore CS0618
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                NullValueHandling = NullValueHandling.Ignore
            };
        }

        public string Serialize(object obj)
        {
            if (obj != null)
            {
                // The runtime type decides the lookup: a List<int> passed as object looks for
                // IJsonSerializer<List<int>>.
                var serializerType = typeof(IJsonSerializer<>).MakeGenericType(obj.GetType());
                var typed = this.serviceProvider.GetService(serializerType);
                if (typed != null)
                {
                    // Reflection is needed because the type is known only at run time;
                    // DoNotWrapExceptions lets the typed serializer's own exception surface
                    // instead of a TargetInvocationException.
                    return (string)serializerType
                        .GetMethod(nameof(IJsonSerializer<object>.Serialize))
                        .Invoke(typed, BindingFlags.DoNotWrapExceptions, null, new[] { obj }, null);
                }
            }

            // A null object skips the lookup and is written by Newtonsoft as null.
            return JsonConvert.SerializeObject(obj, this.settings);
        }

        /// <summary>
        /// Null or empty JSON gives default(T) unless a registered IJsonSerializer&lt;T&gt; decides otherwise.
        /// </summary>
        public T Deserialize<T>(string json)
        {
            if (this.serviceProvider.GetService(typeof(IJsonSerializer<T>)) is IJsonSerializer<T> typed)
                return typed.Deserialize(json);

            if (string.IsNullOrEmpty(json))
                return default;

            try
            {
                return JsonConvert.DeserializeObject<T>(json, this.settings);
            }
            catch (Exception ex)
            {
                // Only Newtonsoft failures are wrapped here, with the JSON kept; exceptions from a
                // typed serializer pass through as they are.
                throw new JsonDeserializationException($"The JSON could not be read as {typeof(T).Name}.", json, ex);
            }
        }
    }
}
