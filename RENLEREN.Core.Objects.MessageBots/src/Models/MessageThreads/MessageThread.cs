/*
 * Aggregate for a conversation that keeps participants and messages, each unique by id, and
 * records domain events as it changes. Create stamps the current time and raises a creation event,
 * while the constructor rebuilds a thread from stored state without events. Public add methods use
 * the current time and delegate to internal overloads, which go through the private helpers that
 * set each item's Thread back-reference. A successful add sets LastActivity to now and raises
 * MessageAddedToThreadEvent or ParticipantAddToThreadEvent.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageThread : AggregateRoot
    {
        /// <summary>
        /// Exposed read-only through Participants and Messages; changes go only through the add
        /// methods, so duplicates are filtered.
        /// </summary>
        private readonly List<MessageThreadParticipant> participants = new List<MessageThreadParticipant>();
        private readonly List<MessageThreadMessage> messages = new List<MessageThreadMessage>();

        /// <summary>
        /// Takes LastActivity as given and raises no events; duplicate messages or participants in
        /// the inputs collapse to the first one, and a repeated participant with a non-blank alias
        /// updates the first one's alias.
        /// </summary>
        public MessageThread(
            MessageThreadId id,
            string name,
            DateTime lastActivity,
            IEnumerable<MessageThreadParticipant> participants,
            IEnumerable<MessageThreadMessage> messages)
        {
            Guard.Argument(id, nameof(id)).Against.Null();

            this.Id = id;
            this.Name = name;
            this.LastActivity = lastActivity;

            if (messages != null)
            {
                foreach (MessageThreadMessage message in messages)
                    AddMessageInternal(message, out _);
            }

            if (participants != null)
            {
                foreach (MessageThreadParticipant participant in participants)
                    AddOrUpdateParticipantInternal(participant, out _);
            }
        }

        public MessageThreadId Id { get; }

        public string Name { get; }

        public DateTime LastActivity { get; private set; }

        public IReadOnlyCollection<MessageThreadParticipant> Participants => participants;

        public IReadOnlyCollection<MessageThreadMessage> Messages => messages;

        /// <summary>
        /// The name must be non-empty here even though the constructor accepts any name, because
        /// MessageThreadCreatedEvent rejects a null or empty name.
        /// </summary>
        public static MessageThread Create(
            MessageThreadId id,
            string name,
            IEnumerable<MessageThreadParticipant> participants = null,
            IEnumerable<MessageThreadMessage> messages = null)
        {
            var instance = new MessageThread(
                id,
                name,
                DateTime.Now,
                participants,
                messages);

            instance.AddEvent(new MessageThreadCreatedEvent(instance.Id, instance.Name));

            return instance;
        }

        public static MessageThreadParticipant CreateParticipant(MessageThreadParticipantId id, string alias = null)
        {
            return new MessageThreadParticipant(id, alias, DateTime.Now);
        }

        /// <summary>
        /// Throws MessageAlreadyInThreadException on a duplicate, whereas TryAddMessage returns
        /// false instead; both use the current time as entry date.
        /// </summary>
        public void AddMessage(MessageId messageId)
        {
            AddMessage(messageId, DateTime.Now);
        }

        public bool TryAddMessage(MessageId messageId)
        {
            return TryAddMessage(messageId, DateTime.Now);
        }

        internal bool TryAddMessage(MessageId messageId, DateTime entryDate)
        {
            // On a duplicate nothing changes: LastActivity keeps its value and no event is raised.
            if (!AddMessageInternal(new MessageThreadMessage(messageId, entryDate), out _))
                return false;

            UpdateLastActivity();

            base.AddEvent(new MessageAddedToThreadEvent(Id, messageId));

            return true;
        }

        internal void AddMessage(MessageId messageId, DateTime entryDate)
        {
            if (!AddMessageInternal(new MessageThreadMessage(messageId, entryDate), out _))
                throw MessageAlreadyInThreadException.Create(Id, messageId);

            UpdateLastActivity();

            base.AddEvent(new MessageAddedToThreadEvent(Id, messageId));
        }

        public bool AddParticipant(MessageThreadParticipantId id, string alias)
        {
            return AddParticipant(id, alias, DateTime.Now);
        }

        /// <summary>
        /// Returns true only for a new id; for a known id the alias is replaced if the given one is
        /// non-blank, but no event is raised and LastActivity stays as it was.
        /// </summary>
        internal bool AddParticipant(MessageThreadParticipantId participantId, string alias, DateTime entryDate)
        {
            Guard.Argument(participantId, nameof(participantId)).Against.Null();
            Guard.Argument(participantId.Value, nameof(participantId)).Against.NullOrWhiteSpace();

            AddOrUpdateParticipantInternal(new MessageThreadParticipant(participantId, alias, entryDate), out var added);

            if (added)
            {
                UpdateLastActivity();

                base.AddEvent(new ParticipantAddToThreadEvent(Id, participantId, alias));
            }

            return added;
        }

        private void UpdateLastActivity()
        {
            LastActivity = DateTime.Now;
        }

        private void AddOrUpdateParticipantInternal(MessageThreadParticipant participant, out bool added)
        {
            Guard.Argument(participant, nameof(participant)).Against.Null();
            added = false;

            // The incoming object gets this thread as its Thread even when it proves to be a
            // duplicate and is discarded.
            participant.Thread = this;

            MessageThreadParticipant localParticipant = participants.FirstOrDefault(p => p.Id.Equals(participant.Id));

            if (localParticipant != null)
            {
                if (!string.IsNullOrWhiteSpace(participant.Alias))
                    localParticipant.SetAlias(participant.Alias);
            }
            else
            {
                participants.Add(participant);
                added = true;
            }
        }

        /// <summary>
        /// On a duplicate MessageId, returns false with the stored entry in added and leaves the
        /// incoming message without a Thread; otherwise links and appends it.
        /// </summary>
        private bool AddMessageInternal(MessageThreadMessage message, out MessageThreadMessage added)
        {
            Guard.Argument(message, nameof(message)).Against.Null();

            MessageThreadMessage localMessage = messages.FirstOrDefault(m => m.MessageId.Equals(message.MessageId));

            if (localMessage != null)
            {
                added = localMessage;
                return false;
            }

            message.Thread = this;

            messages.Add(message);
            added = message;
            return true;
        }

        /// <summary>
        /// Equality of threads rests on Id alone.
        /// </summary>
        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Id;
        }
    }
}
