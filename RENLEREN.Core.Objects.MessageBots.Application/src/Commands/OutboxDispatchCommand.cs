/*
 * Names one outbox to dispatch by its id string, which is rejected when null or empty; the handler
 * wraps it in a MessageOutboxId.
 */
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class OutboxDispatchCommand : CommandBase
    {
        public string OutboxId { get; }

        protected OutboxDispatchCommand() { }

        public OutboxDispatchCommand(string outboxId)
        {
            Guard.Argument(outboxId, nameof(outboxId)).Against.NullOrEmpty();
            OutboxId = outboxId;
        }
    }
}
