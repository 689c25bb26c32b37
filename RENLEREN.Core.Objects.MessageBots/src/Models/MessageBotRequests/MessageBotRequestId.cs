/*
 * Wraps a Guid as the identity of a message bot request, compared by value. The constructor
 * rejects the default Guid, and NewId, internal to the assembly, makes a fresh random one.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests
{
  public class MessageBotRequestId : ValueObject
  {
    public MessageBotRequestId(Guid value)
    {
      Guard.Argument(value, nameof(value)).Against.Default();

      Value = value;
    }

    public Guid Value { get; }


    internal static MessageBotRequestId NewId()
    {
      return new MessageBotRequestId(Guid.NewGuid());
    }

    protected override IEnumerable<object> GetAtomicValues()
    {
      yield return Value;
    }
  }
}
