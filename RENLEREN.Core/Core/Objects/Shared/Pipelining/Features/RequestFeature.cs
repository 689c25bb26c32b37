namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// The request of a pipeline run; null parameters become an empty dictionary.
    /// </summary>
    public class RequestFeature : IRequestFeature
    {
        public RequestFeature(string upgradeCode, IDictionary<string, object> parameters)
        {
            Guard.Argument(upgradeCode, nameof(upgradeCode)).Against.NullOrWhiteSpace();

            this.UpgradeCode = new UpgradeCode(upgradeCode);
            this.Parameters = parameters ?? new Dictionary<string, object>();
        }

        public UpgradeCode UpgradeCode { get; }

        public IDictionary<string, object> Parameters { get; }
    }
}
