/*
 * Internal holder pairing an inbox and an outbox, both MessageInboxOutboxPrototype, settable
 * within the assembly.
 */
namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    internal class MessageTemp
    {

        internal MessageInboxOutboxPrototype Inbox { get; set; }
        internal MessageInboxOutboxPrototype Outbox { get; set; }

    }
}
