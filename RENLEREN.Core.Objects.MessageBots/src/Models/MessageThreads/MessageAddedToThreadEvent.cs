/*
 * Domain event raised by MessageThread after each successful message add, carrying the thread id
 * and message id; the constructor rejects an empty thread id and a default message Guid.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageAddedToThreadEvent : EventBase
    {
        public MessageAddedToThreadEvent(string threadId, Guid messageId)
        {
            Guard.Argument(threadId, nameof(threadId)).Against.NullOrEmpty();
            Guard.Argument(messageId, nameof(messageId)).Against.Default();

            ThreadId = threadId;
            MessageId = messageId;
        }

        public string ThreadId { get; }

        public Guid MessageId { get; }
    }
}
