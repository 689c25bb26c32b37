/*
 * Collects thread fields in settable properties, including two lists filled in place, and Build
 * passes them all to the MessageThread constructor in one call.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.Objects.MessageBots.Models.MessageThreads;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders
{
    internal class MessageThreadBuilder
    {
        public MessageThreadId Id { get; set; }
        public string Name { get; set; }
        public DateTime LastActivity { get; set; }

        public List<MessageThreadParticipant> Participants { get; } = new List<MessageThreadParticipant>();

        public List<MessageThreadMessage> Messages { get; } = new List<MessageThreadMessage>();

        public MessageThread Build()
        {
            // Build can be called more than once, and each call passes the current values.
            return new MessageThread(Id, Name, LastActivity, Participants, Messages);
        }
    }
}
