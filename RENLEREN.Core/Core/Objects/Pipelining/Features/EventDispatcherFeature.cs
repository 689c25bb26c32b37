using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.Pipelining.Features
{
    /// <summary>
    /// The dispatcher that sends the events of a pipeline run to their handlers at once.
    /// </summary>
    public class EventDispatcherFeature
    {
        public EventDispatcherFeature(IEventDispatcher dispatcher)
        {
            Guard.Argument(dispatcher, nameof(dispatcher)).Against.Null();

            this.Dispatcher = dispatcher;
        }

        public IEventDispatcher Dispatcher { get; }
    }
}
