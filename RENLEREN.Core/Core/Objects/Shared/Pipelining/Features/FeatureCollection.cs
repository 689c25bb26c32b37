namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// Features of a pipeline run, stored by the type they were set under.
    /// </summary>
    public class FeatureCollection : IFeatureCollection
    {
        private readonly Dictionary<Type, object> features = new Dictionary<Type, object>();

        public T Get<T>()
        {
            if (this.features.TryGetValue(typeof(T), out var feature))
                return (T)feature;

            return this.features.Values.OfType<T>().FirstOrDefault();
        }

        public void Set<TFeature>(TFeature feature)
        {
            if (feature == null)
                this.features.Remove(typeof(TFeature));
            else
                this.features[typeof(TFeature)] = feature;
        }
    }
}
