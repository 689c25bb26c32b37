namespace RENLEREN.Core.BuildingBlocks.Domain.Events
{
    /// <summary>
    /// Hands an event at once to every handler registered for its type.
    /// </summary>
    public interface IEventDispatcher
    {
        void Dispatch(EventBase e);
    }
}
