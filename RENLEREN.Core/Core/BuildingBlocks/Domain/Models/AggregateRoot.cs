using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.BuildingBlocks.Domain.Models
{
    /// <summary>
    /// An entity that records domain events; the unit of work reads them from PendingEvents when
    /// the aggregate is stored, publishes them and clears them.
    /// </summary>
    public abstract class AggregateRoot : Entity
    {
        private readonly List<EventBase> pendingEvents = new List<EventBase>();

        protected AggregateRoot()
        {
        }

        public IReadOnlyList<EventBase> PendingEvents => pendingEvents;

        public void ClearEvents()
        {
            pendingEvents.Clear();
        }

        protected void AddEvent(EventBase e)
        {
            Guard.Argument(e, nameof(e)).Against.Null();

            pendingEvents.Add(e);
        }
    }
}
