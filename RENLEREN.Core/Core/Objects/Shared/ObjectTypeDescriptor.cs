/*
 * Builds immutable registration records for object types through the Create factory. Create checks
 * that the type name, initials and display name are not blank and that the version is not null,
 * then captures typeof(TObject).
 */
namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// The registration data of an object type: its CLR type, type name, initials, display name
    /// and version.
    /// </summary>
    public class ObjectTypeDescriptor
    {
        /// <summary>
        /// Private, so every descriptor is built through the checks in Create.
        /// </summary>
        private ObjectTypeDescriptor(Type objectType, string typeName, string typeInitials, string displayName, Version version)
        {
            ObjectType = objectType;
            TypeName = typeName;
            TypeInitials = typeInitials;
            DisplayName = displayName;
            Version = version;
        }

        public Type ObjectType { get; }

        public string TypeName { get; }

        public string TypeInitials { get; }

        public string DisplayName { get; }

        public Version Version { get; }

        public static ObjectTypeDescriptor Create<TObject>(string typeName, string typeInitials, string displayName, Version version)
        {
            Guard.Argument(typeName, nameof(typeName)).Against.NullOrWhiteSpace();
            Guard.Argument(typeInitials, nameof(typeInitials)).Against.NullOrWhiteSpace();
            Guard.Argument(displayName, nameof(displayName)).Against.NullOrWhiteSpace();
            Guard.Argument(version, nameof(version)).Against.Null();

            // TObject is captured only as a Type; no instance is created and no constraint is
            // placed on it.
            return new ObjectTypeDescriptor(typeof(TObject), typeName, typeInitials, displayName, version);
        }
    }
}
