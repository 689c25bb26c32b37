/*
 * Value object for a thread id: the string must be non-blank and passes an exact-length check of
 * 40, equality compares Value, and the implicit conversion lets it go where a string is expected.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageThreads
{
    public class MessageThreadId : ValueObject
    {
        public MessageThreadId(string value)
        {
            Guard.Argument(value, nameof(value)).Against.NullOrWhiteSpace().ExactLengthViolation(40);

            Value = value;
        }

        public string Value { get; }

        public static implicit operator string(MessageThreadId t)
        {
            return t.Value;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
