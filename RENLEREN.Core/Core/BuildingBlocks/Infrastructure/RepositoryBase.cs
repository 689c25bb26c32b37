using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.BuildingBlocks.Infrastructure
{
    /// <summary>
    /// Base of repositories of an aggregate: OnAdd, OnUpdate and OnRemove record the aggregates
    /// stored, which the unit of work takes through IAggregateTracker to publish their events.
    /// </summary>
    public abstract class RepositoryBase<TAggregate> : IAggregateTracker where TAggregate : AggregateRoot
    {
        private readonly List<AggregateRoot> tracked = new List<AggregateRoot>();

        protected RepositoryBase()
        {
        }

        public IReadOnlyList<AggregateRoot> TakeTrackedAggregates()
        {
            var result = tracked.ToArray();
            tracked.Clear();
            return result;
        }

        protected void OnAdd(params TAggregate[] aggregates)
        {
            Track(aggregates);
        }

        protected void OnUpdate(params TAggregate[] aggregates)
        {
            Track(aggregates);
        }

        protected void OnRemove(params TAggregate[] aggregates)
        {
            Track(aggregates);
        }

        private void Track(TAggregate[] aggregates)
        {
            Guard.Argument(aggregates, nameof(aggregates)).Against.Null();

            foreach (TAggregate aggregate in aggregates)
            {
                if (aggregate is not null && !tracked.Any(a => ReferenceEquals(a, aggregate)))
                    tracked.Add(aggregate);
            }
        }
    }
}
