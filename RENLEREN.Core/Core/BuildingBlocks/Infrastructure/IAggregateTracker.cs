using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.BuildingBlocks.Infrastructure
{
    /// <summary>
    /// Implemented by repositories that record the aggregates they stored, so the unit of work can
    /// collect them and publish their events.
    /// </summary>
    public interface IAggregateTracker
    {
        /// <summary>
        /// Returns the aggregates recorded since the last call and forgets them.
        /// </summary>
        IReadOnlyList<AggregateRoot> TakeTrackedAggregates();
    }
}
