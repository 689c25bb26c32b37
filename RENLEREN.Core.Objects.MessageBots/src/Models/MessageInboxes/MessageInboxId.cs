/*
 * Wraps a message inbox's string identity, compared by value. The constructor rejects null or
 * white-space text and checks its length against 40. The value converts implicitly to a string
 * when used in events.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes
{
  public class MessageInboxId : ValueObject
  {
    public MessageInboxId(string value)
    {
      Guard.Argument(value, nameof(value)).Against.NullOrWhiteSpace().ExactLengthViolation(40);

      Value = value;
    }

    public string Value { get; }

    public static implicit operator string(MessageInboxId t) => t.Value;

    protected override IEnumerable<object> GetAtomicValues()
    {
      yield return Value;
    }
  }
}
