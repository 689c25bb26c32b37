// Stand-in for the JsonNet.ContractResolvers NuGet package, which is not served here; same namespace, name and behaviour.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonNet.ContractResolvers
{
    /// <summary>
    /// A contract resolver that also writes properties whose setter is not public.
    /// </summary>
    [Obsolete("Kept for existing callers; a resolver with the same behaviour can be configured directly.")]
    public class PrivateSetterContractResolver : DefaultContractResolver
    {
        public PrivateSetterContractResolver()
        {
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            if (!property.Writable && member is PropertyInfo propertyInfo)
                property.Writable = propertyInfo.GetSetMethod(nonPublic: true) != null;

            return property;
        }
    }
}
