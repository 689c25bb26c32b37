/*
 * Carries a newly created inbox's id, display name, provider type and settings, all as strings, as
 * filled in by MessageInbox.Create. The constructor performs no validation.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes
{
  public class MessageInboxCreatedEvent : EventBase
  {
    public MessageInboxCreatedEvent(
      string id, string displayName, string providerType, string settings)
    {
      Id = id;
      DisplayName = displayName;
      ProviderType = providerType;
      Settings = settings;
    }

    public string Id { get; }
    public string DisplayName { get; }
    public string ProviderType { get; }
    public string Settings { get; }

  }
}
