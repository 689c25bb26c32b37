/*
 * Wraps a message outbox's string identity, compared by value. The constructor rejects null or
 * white-space text and checks its length against 40, and the value converts implicitly to a
 * string.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes
{
  public class MessageOutboxId : ValueObject
  {
    public MessageOutboxId(string value)
    {
      Guard.Argument(value, nameof(value)).Against.NullOrWhiteSpace().ExactLengthViolation(40);

      Value = value;
    }

    public string Value { get; }

    public static implicit operator string(MessageOutboxId t) => t.Value;

    protected override IEnumerable<object> GetAtomicValues()
    {
      yield return Value;
    }
  }
}
