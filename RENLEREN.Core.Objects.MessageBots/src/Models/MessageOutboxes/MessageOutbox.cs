/*
 * Tracks an outgoing message target as an aggregate with a fixed display name, provider type and
 * settings, plus the time of last activity and the latest error. Create records a created event,
 * while the constructor alone does not. The state-changing methods are internal to the assembly,
 * and each stamps the current local time. SetError records an error event for non-blank text,
 * ClearError resets the error, and Update only refreshes the time.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes
{
  public class MessageOutbox : AggregateRoot
  {
    public MessageOutbox(MessageOutboxId id, string displayName, string providerType, string settings, DateTime? lastOccur, string error)
    {
      Guard.Argument(id, nameof(id)).Against.Null();
      Guard.Argument(displayName, nameof(displayName)).Against.NullOrWhiteSpace();
      Guard.Argument(providerType, nameof(providerType)).Against.NullOrWhiteSpace();
      Guard.Argument(settings, nameof(settings)).Against.NullOrWhiteSpace();

      Id = id;
      DisplayName = displayName;
      ProviderType = providerType;
      Settings = settings;
      LastOccur = lastOccur;
      Error = error;
    }

    public MessageOutboxId Id { get; }
    public string DisplayName { get; }
    public string ProviderType { get; }
    public string Settings { get; }
    public DateTime? LastOccur { get; private set; }
    public string Error { get; private set; }

    internal void SetError(Exception exception)
    {
      Guard.Argument(exception, nameof(exception)).Against.Null();

      SetError(exception.Message);
    }

    internal void SetError(string error)
    {
      // Null or blank text is treated as success and goes to ClearError, which raises no event.
      if (string.IsNullOrWhiteSpace(error))
      {
        ClearError();
        return;
      }

      // The text is trimmed before it is stored and before the event copies it, so both hold the
      // same value.
      Error = error.Trim();
      LastOccur = DateTime.Now;

      AddEvent(new MessageOutboxErrorEvent(
        Id,
        DisplayName,
        ProviderType,
        Error
        ));
    }

    internal void ClearError()
    {
      Error = null;
      LastOccur = DateTime.Now;
    }

    /// <summary>
    /// Unlike ClearError, Update leaves any recorded error in place.
    /// </summary>
    internal void Update()
    {
      LastOccur = DateTime.Now;
    }

    public static MessageOutbox Create(MessageOutboxId id, string displayName, string providerType, string settings)
    {
      var outbox = new MessageOutbox(id, displayName, providerType, settings, null, null);

      outbox.AddEvent(new MessageOutboxCreatedEvent(
        outbox.Id,
        outbox.DisplayName,
        outbox.ProviderType,
        outbox.Settings
        ));

      return outbox;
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
