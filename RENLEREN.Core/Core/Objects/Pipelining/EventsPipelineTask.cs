using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.Objects.Pipelining.Features;
using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Core.Objects.Pipelining
{
    /// <summary>
    /// Sets the EventDispatcherFeature with the registered dispatcher, so the events that later steps add are dispatched at once.
    /// </summary>
    public class EventsPipelineTask : PipelineTask<ObjectContext>
    {
        private readonly IEventDispatcher dispatcher;

        public EventsPipelineTask(IEventDispatcher dispatcher)
        {
            Guard.Argument(dispatcher, nameof(dispatcher)).Against.Null();

            this.dispatcher = dispatcher;
        }

        public override Task InvokeAsync(ObjectContext context, PipelineTaskInvokeDelegate next)
        {
            context.Features.Set(new EventDispatcherFeature(this.dispatcher));

            return next(context);
        }
    }
}
