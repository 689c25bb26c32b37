/*
 * Pipeline builder helpers that register the message bot tasks. Each helper adds one task and
 * returns the same builder so calls can chain.
 */
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Pipelining;
using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Extensions.Objects
{
    public static class UseMessageBotExtensions
    {
        public static TBuilder UseMessageBotExecutor<TBuilder>(this TBuilder builder)
            where TBuilder : IPipelineBuilder
        {
            builder.UseTask<MessageBotExecutePipelineTask>();
            return builder;
        }


        /// <summary>
        /// This overload passes outboxId to UseTask, and OutboxDispatchPipelineTask receives it
        /// through its constructor, so only that outbox is dispatched.
        /// </summary>
        public static TBuilder UseOutboxDispatcher<TBuilder>(this TBuilder builder, MessageOutboxId outboxId)
            where TBuilder : IPipelineBuilder
        {
            builder.UseTask<OutboxDispatchPipelineTask>(outboxId);
            return builder;
        }

        /// <summary>
        /// Without an id, this overload registers the task that dispatches every outbox.
        /// </summary>
        public static TBuilder UseOutboxDispatcher<TBuilder>(this TBuilder builder)
            where TBuilder : IPipelineBuilder
        {
            builder.UseTask<OutboxDispatchAllPipelineTask>();
            return builder;
        }


        /// <summary>
        /// Registers the task that receives messages for all inboxes.
        /// </summary>
        public static TBuilder UseInboxReceiver<TBuilder>(this TBuilder builder)
            where TBuilder : IPipelineBuilder
        {
            builder.UseTask<InboxReceiveAllPipelineTask>();
            return builder;
        }
    }
}
