/*
 * Pipeline task that dispatches every stored outbox, one after another, before calling the next
 * task.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Core.Objects.MessageBots.Pipelining
{
    public class OutboxDispatchAllPipelineTask : PipelineTask<ObjectContext>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageDispatcher dispatcher;

        public OutboxDispatchAllPipelineTask(IObjectsUnitOfWork unitOfWork, IMessageDispatcher dispatcher)
        {
            this.unitOfWork = unitOfWork;
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Each dispatch is awaited in turn with the context's cancellation token. No outboxes
        /// means next runs at once. A failing dispatch stops the loop, and next is then not called.
        /// </summary>
        public override async Task InvokeAsync(ObjectContext context, PipelineTaskInvokeDelegate next)
        {
            IList<MessageOutbox> outboxes = unitOfWork.GetRepository<IMessageOutboxRepository>().All();
            foreach (MessageOutbox outbox in outboxes)
            {
                await dispatcher.DispatchAsync(outbox, context.CancellationToken);
            }

            await next(context);
        }
    }
}
