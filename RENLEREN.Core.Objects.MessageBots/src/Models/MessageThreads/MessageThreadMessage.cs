/*
 * Records that a message belongs to a thread at an entry date. Two records are the same entity
 * when both the owning Thread and the MessageId match, and Thread stays null until code inside the
 * assembly sets it.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageThreadMessage : Entity
    {
        public MessageThreadMessage(MessageId messageId, DateTime entryDate)
        {
            Guard.Argument(messageId, nameof(messageId)).Against.Null();

            MessageId = messageId;
            EntryDate = entryDate;
        }

        public MessageThread Thread { get; internal set; }

        public MessageId MessageId { get; }
        public DateTime EntryDate { get; }

        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Thread;

            yield return MessageId;
        }
    }
}
