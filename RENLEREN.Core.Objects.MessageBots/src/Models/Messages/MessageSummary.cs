/*
 * Read-only view of a message's id, provider type, provider id and status.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
  public class MessageSummary
  {
    public MessageId Id { get; }
    public string ProviderType { get; }
    public string ProviderId { get; }
    public MessageStatus Status { get; }

    public MessageSummary()
    {
    }
  }
}
