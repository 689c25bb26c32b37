/*
 * Pipeline step that dispatches a single outbox, chosen by id when the step is built, and then
 * calls the next step. It resolves the dispatcher and unit of work from the context's services on
 * every invocation. A null id is rejected at construction. An unknown id throws before anything is
 * dispatched.
 */
using System;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Pipelining;
using RENLEREN.Extensions.DependencyInjection;

namespace RENLEREN.Core.Objects.MessageBots.Pipelining
{
    public class OutboxDispatchPipelineTask
    {
        private readonly PipelineTaskInvokeDelegate next;
        private readonly MessageOutboxId outboxId;

        public OutboxDispatchPipelineTask(PipelineTaskInvokeDelegate next, MessageOutboxId outboxId)
        {
            this.next = next;
            this.outboxId = outboxId ?? throw new ArgumentNullException(nameof(outboxId));
        }

        public async Task Invoke(ObjectContext context)
        {
            // Resolving per call ties the dispatcher to the services of the context being run
            // rather than to construction time.
            IMessageDispatcher dispatcher = context.Services.GetRequiredService<IMessageDispatcher>();

            MessageOutbox outbox = context.Services.GetRequiredService<IObjectsUnitOfWork>()
                .GetRepository<IMessageOutboxRepository>()
                .Get(outboxId) ??
                throw new InvalidOperationException($"Outbox not founded: {outboxId}");

            // next runs only after this dispatch completes; an exception here stops the pipeline
            // at this step.
            await dispatcher.DispatchAsync(outbox, context.CancellationToken);

            await next(context);
        }
    }
}
