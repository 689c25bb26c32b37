/*
 * Request to post a text message to an outbox, answered with a PostMessageCommandResult. The
 * outbox id, recipient, subject and text must each be non-blank at construction. Deferred chooses
 * which text message factory the handler uses.
 */
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class PostMessageCommand : CommandBase<PostMessageCommandResult>
    {
        public PostMessageCommand(string outboxId, string recipient, string subject, string messageText, bool deferred)
        {
            Guard.Argument(outboxId, nameof(outboxId)).Against.NullOrWhiteSpace();
            // The handler later parses this recipient string into a MessageAddressCollection.
            Guard.Argument(recipient, nameof(recipient)).Against.NullOrWhiteSpace();
            Guard.Argument(subject, nameof(subject)).Against.NullOrWhiteSpace();
            Guard.Argument(messageText, nameof(messageText)).Against.NullOrWhiteSpace();
            OutboxId = outboxId;
            Recipient = recipient;
            Subject = subject;
            MessageText = messageText;
            Deferred = deferred;
        }

        public string OutboxId { get; }
        public string Recipient { get; }
        public string Subject { get; }
        public string MessageText { get; }
        public bool Deferred { get; }

        /// <summary>
        /// Returns the message body as the command's text form.
        /// </summary>
        public override string ToString()
        {
            return MessageText;
        }
    }
}
