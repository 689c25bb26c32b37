using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.BuildingBlocks.Infrastructure;

namespace RENLEREN.Core.Objects
{
    /// <summary>
    /// A unit of work over one connection and one open transaction a scope. Complete commits,
    /// then hands the events of the aggregates the repositories recorded to their handlers.
    /// </summary>
    public sealed class ObjectsUnitOfWork : IObjectsUnitOfWork, IDisposable
    {
        private readonly IServiceProvider serviceProvider;
        private readonly DbConnectionContext connectionContext;
        private readonly List<IAggregateTracker> repositories = new List<IAggregateTracker>();

        public ObjectsUnitOfWork(IServiceProvider serviceProvider, System.Data.Common.DbDataSource dataSource)
        {
            Guard.Argument(serviceProvider, nameof(serviceProvider)).Against.Null();

            this.serviceProvider = serviceProvider;
            this.connectionContext = new DbConnectionContext(dataSource);
        }

        public TRepository GetRepository<TRepository>()
        {
            if (!connectionContext.InTransaction)
                connectionContext.BeginTransaction();

            var repository = serviceProvider.GetRequiredService<IRepositoryFactory<TRepository>>().Create(connectionContext);

            if (repository is IAggregateTracker tracker)
                repositories.Add(tracker);

            return repository;
        }

        public void Complete()
        {
            // Repositories handed out before keep working after it, outside a transaction.
            connectionContext.Commit();

            // Handlers may use this unit of work again, and complete it themselves; what they store
            // without completing is committed, and its events dispatched, by the call below.
            var aggregates = repositories.SelectMany(r => r.TakeTrackedAggregates()).Distinct(ReferenceEqualityComparer.Instance).Cast<AggregateRoot>().ToList();
            var events = new List<EventBase>();

            foreach (AggregateRoot aggregate in aggregates)
            {
                events.AddRange(aggregate.PendingEvents);
                aggregate.ClearEvents();
            }

            if (events.Count == 0)
                return;

            var dispatcher = serviceProvider.GetRequiredService<IEventDispatcher>();

            foreach (var e in events)
                dispatcher.Dispatch(e);

            Complete();
        }

        public void Dispose()
        {
            connectionContext.Dispose();
        }
    }
}
