/*
 * Carries an outbox's id, display name, provider type and trimmed error text.
 * MessageOutbox.SetError raises it only when the text is not blank, and the constructor stores the
 * values unchecked.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes
{
  public class MessageOutboxErrorEvent : EventBase
  {
    public MessageOutboxErrorEvent(
      string id, string displayName, string providerType, string error)
    {
      Id = id;
      DisplayName = displayName;
      ProviderType = providerType;
      Error = error;
    }

    public string Id { get; }
    public string DisplayName { get; }
    public string ProviderType { get; }
    public string Error { get; }

  }
}
