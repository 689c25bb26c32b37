/*
 * Carries an inbox's id, display name, provider type and trimmed error text. MessageInbox.SetError
 * raises it only when the error text is not null or white space.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes
{
  public class MessageInboxErrorEvent : EventBase
  {
    public MessageInboxErrorEvent(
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
