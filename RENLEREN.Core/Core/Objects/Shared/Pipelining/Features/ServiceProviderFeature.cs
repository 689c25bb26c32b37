namespace RENLEREN.Core.Objects.Shared.Pipelining.Features
{
    /// <summary>
    /// Holds the services a pipeline run resolves from.
    /// </summary>
    public class ServiceProviderFeature : IServiceProviderFeature
    {
        public ServiceProviderFeature(IServiceProvider services)
        {
            Guard.Argument(services, nameof(services)).Against.Null();

            this.Services = services;
        }

        public IServiceProvider Services { get; }
    }
}
