namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// The features of a pipeline run, one per type.
    /// </summary>
    public interface IFeatureCollection
    {
        /// <summary>
        /// The feature set under T, or else the first feature that is a T; default when there is none.
        /// </summary>
        T Get<T>();

        /// <summary>
        /// Sets (or replaces) the feature under TFeature.
        /// </summary>
        void Set<TFeature>(TFeature feature);
    }
}
