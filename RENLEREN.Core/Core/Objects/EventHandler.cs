using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects
{
    /// <summary>
    /// Base of the handlers of one event type; registered by an EventProfiler and created by
    /// EventDispatcher for each event of that type.
    /// </summary>
    public abstract class EventHandler<TEvent> : IEventHandler where TEvent : EventBase
    {
        protected EventHandler(IServiceProvider serviceProvider)
        {
            Guard.Argument(serviceProvider, nameof(serviceProvider)).Against.Null();

            ServiceProvider = serviceProvider;
        }

        protected IServiceProvider ServiceProvider { get; }

        Type IEventHandler.EventType => typeof(TEvent);

        void IEventHandler.Handle(EventBase e)
        {
            Handle((TEvent)e);
        }

        protected abstract void Handle(TEvent e);
    }
}
