using System.Collections.Concurrent;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.Infrastructure.Configuration.Shared
{
    /// <summary>
    /// Keeps the descriptors of the registered object types by type name (case-insensitive).
    /// </summary>
    public static class ObjectConfiguratorManager
    {
        private static readonly ConcurrentDictionary<string, ObjectTypeDescriptor> descriptors =
            new ConcurrentDictionary<string, ObjectTypeDescriptor>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Registers the descriptor of the configurator, replacing one with the same type name.
        /// </summary>
        public static void Register<TConfigurator>() where TConfigurator : ObjectConfigurator, new()
        {
            ObjectTypeDescriptor descriptor = new TConfigurator().GetDescritor();

            Guard.Argument(descriptor, nameof(descriptor)).Against.Null();

            descriptors[descriptor.TypeName] = descriptor;
        }

        /// <summary>
        /// The descriptor registered under the type name, or null.
        /// </summary>
        public static ObjectTypeDescriptor GetDescriptor(string typeName)
        {
            if (typeName is null)
                return null;

            return descriptors.TryGetValue(typeName, out ObjectTypeDescriptor descriptor) ? descriptor : null;
        }
    }
}
