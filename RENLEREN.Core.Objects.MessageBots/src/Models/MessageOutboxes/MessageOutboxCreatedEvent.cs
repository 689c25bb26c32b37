/*
 * Carries a newly created outbox's id, display name, provider type and settings as strings.
 * MessageOutbox.Create fills these in and converts the id through its implicit string operator.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes
{
  public class MessageOutboxCreatedEvent : EventBase
  {
    public MessageOutboxCreatedEvent(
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
