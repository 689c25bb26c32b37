/*
 * Holds a named string value belonging to a message bot request. The name must be non-blank, but
 * the value may be null. Identity combines the owning request and the name, so the same name under
 * two requests compares as different.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests
{
  public class MessageBotRequestParameter : Entity
  {
    public MessageBotRequestParameter(string name, string value)
    {
      Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

      Name = name;
      Value = value;
    }

    public MessageBotRequest Request { get; internal set; }

    public string Name { get; }

    public string Value { get; }

    protected override IEnumerable<object> GetIdentityComponents()
    {
      yield return Request;
      yield return Name;
    }
  }
}
