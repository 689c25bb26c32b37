namespace RENLEREN.Core.Objects.Shared.ObjectModels
{
    /// <summary>
    /// A reference, in an object definition, to another object (report, query, file extractor...) with its options and
    /// parameters.
    /// </summary>
    public class ObjectReference
    {
        /// <summary>
        /// The object type, e.g. "RENLEREN.ConsultaGrid".
        /// </summary>
        public string Type { get; set; }

        public string UpgradeCode { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Options by name, case-insensitive (e.g. "format").
        /// </summary>
        public IDictionary<string, string> Options { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public IDictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
    }
}
