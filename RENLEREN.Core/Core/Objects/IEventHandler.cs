using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects
{
    /// <summary>
    /// The non-generic face of an event handler, as EventDispatcher calls it.
    /// </summary>
    public interface IEventHandler
    {
        Type EventType { get; }

        void Handle(EventBase e);
    }
}
