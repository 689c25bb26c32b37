namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// What the pipeline is asked to run: the object's upgrade code and the caller's parameters.
    /// </summary>
    public interface IRequestFeature
    {
        UpgradeCode UpgradeCode { get; }

        IDictionary<string, object> Parameters { get; }
    }
}
