using RENLEREN.Core.Objects.Shared.Pipelining.Features;

namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// Creates the context of a pipeline run from its features.
    /// </summary>
    public interface IPipelineContextFactory
    {
        ObjectContext Create(IFeatureCollection features);
    }
}
