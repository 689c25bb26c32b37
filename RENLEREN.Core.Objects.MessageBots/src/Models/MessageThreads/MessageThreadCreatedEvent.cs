/*
 * Domain event raised by MessageThread.Create with the thread's id and name; the id is checked
 * against its default value and the name must be neither null nor empty.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageThreadCreatedEvent : EventBase
    {
        public MessageThreadCreatedEvent(string threadId, string threadName)
        {
            Guard.Argument(threadId, nameof(threadId)).Against.Default();
            Guard.Argument(threadName, nameof(threadName)).Against.NullOrEmpty();

            ThreadId = threadId;
            ThreadName = threadName;
        }

        public string ThreadId { get; }

        public string ThreadName { get; }
    }
}
