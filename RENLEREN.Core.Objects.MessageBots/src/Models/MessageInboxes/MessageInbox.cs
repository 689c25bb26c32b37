/*
 * Tracks an incoming message source as an aggregate. Its display name, provider type and settings
 * are fixed, while the last message id seen, the time of last activity and the latest error
 * change. Create starts an inbox with no history and records a created event, whereas the
 * constructor alone raises none. SetError and Update both stamp the current local time. SetError
 * records an error event only for non-blank text, and Update clears the error.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes
{
  public class MessageInbox : AggregateRoot
  {
    public MessageInbox(MessageInboxId id, string displayName, string providerType, string settings, string lastMessageId, DateTime? lastOccur, string error)
    {
      Guard.Argument(id, nameof(id)).Against.Null();
      Guard.Argument(displayName, nameof(displayName)).Against.NullOrWhiteSpace();
      Guard.Argument(providerType, nameof(providerType)).Against.NullOrWhiteSpace();
      Guard.Argument(settings, nameof(settings)).Against.NullOrWhiteSpace();

      Id = id;
      DisplayName = displayName;
      ProviderType = providerType;
      Settings = settings;
      LastMessageId = lastMessageId;
      LastOccur = lastOccur;
      Error = error;
    }

    public MessageInboxId Id { get; }

    public string DisplayName { get; }

    public string ProviderType { get; }

    public string Settings { get; }

    public string LastMessageId { get; private set; }

    public DateTime? LastOccur { get; private set; }

    public string Error { get; private set; }

    public void SetError(Exception error)
    {
      Guard.Argument(error, nameof(error)).Against.Null();

      SetError(error.Message);
    }

    public void SetError(string error)
    {
      // Null or white-space text clears the error without raising an event but still stamps
      // LastOccur. Other text is trimmed, so " timeout " is stored as "timeout".
      Error = string.IsNullOrWhiteSpace(error) ? null : error.Trim();
      LastOccur = DateTime.Now;

      if (Error != null)
      {
        // Id becomes a string through MessageInboxId's implicit operator.
        AddEvent(new MessageInboxErrorEvent(
          Id,
          DisplayName,
          ProviderType,
          Error
          ));
      }
    }


    public void Update(string lastMessageId = null)
    {
      // A null or empty id keeps the previous LastMessageId, so a poll that finds nothing new
      // still refreshes the time.
      if (!string.IsNullOrEmpty(lastMessageId))
        LastMessageId = lastMessageId;

      LastOccur = DateTime.Now;
      Error = null;
    }

    public static MessageInbox Create(MessageInboxId id, string displayName, string providerType, string settings)
    {
      var inbox = new MessageInbox(id, displayName, providerType, settings, null, null, null);

      inbox.AddEvent(new MessageInboxCreatedEvent(
        inbox.Id,
        inbox.DisplayName,
        inbox.ProviderType,
        inbox.Settings
        ));

      return inbox;
    }

    public override string ToString()
    {
      return DisplayName;
    }

    protected override IEnumerable<object> GetIdentityComponents()
    {
      yield return Id;
    }
  }
}
