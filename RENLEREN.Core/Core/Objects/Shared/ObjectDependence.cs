namespace RENLEREN.Core.Objects.Shared
{
    /// <summary>
    /// Another object (or connection) an object depends on, by upgrade code, type and name.
    /// </summary>
    public class ObjectDependence
    {
        public ObjectDependence(string upgradeCode, string objectType, string name)
        {
            UpgradeCode = upgradeCode;
            ObjectType = objectType;
            Name = name;
        }

        public string UpgradeCode { get; }

        public string ObjectType { get; }

        public string Name { get; }
    }
}
