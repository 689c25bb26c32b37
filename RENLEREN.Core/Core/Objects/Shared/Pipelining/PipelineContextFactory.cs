/*
 * Builds the ObjectContext of a run by reading the service provider, session, cancellation token
 * and request from the feature collection and filling gaps with the values given here. A session
 * created as a fallback is stored back into the features, so later reads of ISessionFeature see
 * the same one.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.Shared.Logging;
using RENLEREN.Core.Objects.Shared.Pipelining.Features;

namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// Builds the object context from the features; the session user name and the scoped logger given here are used
    /// when the features and the services do not provide them.
    /// </summary>
    public class PipelineContextFactory : IPipelineContextFactory
    {
        private readonly string userName;
        private readonly IScopedLogger scopedLogger;

        public PipelineContextFactory(string userName, IScopedLogger scopedLogger = null)
        {
            this.userName = userName;
            this.scopedLogger = scopedLogger;
        }

        public ObjectContext Create(IFeatureCollection features)
        {
            Guard.Argument(features, nameof(features)).Against.Null();

            // Without a provider neither the logger nor the context's services can be resolved, so
            // creation stops here.
            var services = features.Get<IServiceProviderFeature>()?.Services
                ?? throw new InvalidOperationException("The features have no service provider.");

            var session = features.Get<ISessionFeature>();
            if (session == null)
            {
                session = new SessionFeature(this.userName);
                features.Set<ISessionFeature>(session);
            }

            // A registered logger wins over the one passed in; with neither, creation throws,
            // since ObjectContext rejects a null logger.
            var scopedLogger = services.GetService<IScopedLogger>() ?? this.scopedLogger
                ?? throw new InvalidOperationException("No scoped logger is registered or given.");

            // No cancellation feature gives CancellationToken.None, and a missing request stays
            // null because ObjectContext does not guard it.
            return new ObjectContext(
                features,
                services,
                features.Get<ICancellationTokenFeature>()?.CancellationToken ?? CancellationToken.None,
                features.Get<IRequestFeature>(),
                session,
                scopedLogger);
        }
    }
}
