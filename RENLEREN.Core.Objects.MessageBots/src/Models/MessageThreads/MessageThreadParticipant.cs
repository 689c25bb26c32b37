/*
 * Models a named participant of a thread and its string-backed id. A participant's identity is its
 * owning Thread plus its Id. Its Alias can be changed only from inside the assembly, either
 * through the setter or through SetAlias.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageThreadParticipant : Entity
    {
        public MessageThreadParticipant(MessageThreadParticipantId id, string alias, DateTime entryDate)
        {
            Id = id;
            Alias = alias;
            EntryDate = entryDate;
        }

        public MessageThread Thread { get; internal set; }

        public MessageThreadParticipantId Id { get; }
        public string Alias { get; internal set; }
        public DateTime EntryDate { get; }

        /// <summary>
        /// Does the same as the internal Alias setter. No check is made, so a null or blank value
        /// replaces the alias.
        /// </summary>
        internal void SetAlias(string alias)
        {
            Alias = alias;
        }

        protected override IEnumerable<object> GetIdentityComponents()
        {
            yield return Thread;

            yield return Id;
        }
    }

    public class MessageThreadParticipantId : ValueObject
    {
        public MessageThreadParticipantId(string value)
        {
            Value = value;
        }

        public string Value { get; }
        public static implicit operator string(MessageThreadParticipantId t) => t.Value;

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
