/*
 * Wraps a non-blank string as a provider identity compared by value. Unlike the inbox and outbox
 * ids, no length check is applied.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
  public class MessageProviderId : ValueObject
  {
    public MessageProviderId(string value)
    {
      Guard.Argument(value, nameof(value)).Against.NullOrWhiteSpace();

      Value = value;
    }

    public string Value { get; }

    protected override IEnumerable<object> GetAtomicValues()
    {
      yield return Value;
    }
  }
}
