/*
 * Wraps an attachment's file name as a value compared by its string. An implicit conversion turns
 * it back into that string for callers that need plain text.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class AttachmentFileName : ValueObject
    {
        public AttachmentFileName(string value)
        {
            Guard.Argument(value, nameof(value));

            Value = value;
        }

        public string Value { get; }

        public static implicit operator string(AttachmentFileName t) => t.Value;

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }
    }
}
