/*
 * Wraps a message's Guid. Parse builds one from text, and implicit conversions turn it into a Guid
 * or into the lowercase dash-free string form.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageId : ValueObject
    {
        public MessageId(Guid value)
        {
            Guard.Argument(value, nameof(value)).Against.Default();

            Value = value;
        }

        //uuid v4 lowercase without dashes, ex. cce56ad9979743478204901d7054d2eb
        public Guid Value { get; }

        /// <summary>
        /// A null MessageId converts to a null string instead of throwing.
        /// </summary>
        public static implicit operator string?(MessageId t) => t?.Value.ToString("N").ToLower();
        public static implicit operator Guid(MessageId t) => t.Value;

        /// <summary>
        /// Guid.TryParse accepts both the dashed and the dash-free forms, so the string
        /// conversion's output parses back to the same id.
        /// </summary>
        public static MessageId Parse(string value)
        {
            if (!Guid.TryParse(value, out var guid))
            {
                throw new ArgumentException($"Invalid MessageId value: {value}");
            }

            return new MessageId(guid);
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
