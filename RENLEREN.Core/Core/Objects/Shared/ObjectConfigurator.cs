namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// Describes an object type to the platform; registered through ObjectConfiguratorManager.
    /// </summary>
    public abstract class ObjectConfigurator
    {
        protected ObjectConfigurator()
        {
        }

        public abstract ObjectTypeDescriptor GetDescritor();
    }
}
