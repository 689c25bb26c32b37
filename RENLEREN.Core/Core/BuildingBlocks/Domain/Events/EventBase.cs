namespace RENLEREN.Core.BuildingBlocks.Domain.Events
{
    /// <summary>
    /// Base of every domain event.
    /// </summary>
    public abstract class EventBase
    {
        protected EventBase()
        {
        }
    }
}
