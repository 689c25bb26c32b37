/*
 * Carries a newly created bot request's Guid, its upgrade code and user name as strings, and its
 * parameters as a name-to-value dictionary. The values are stored as given, with no checks.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.Objects.Shared;
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests
{
  public class MessageBotRequestCreateEvent : EventBase
  {
    public MessageBotRequestCreateEvent(
      Guid requestId, string upgradeCode, string userName, IDictionary<string, string> parameters)
    {
      RequestId = requestId;
      UpgradeCode = upgradeCode;
      UserName = userName;
      Parameters = parameters;
    }

    public Guid RequestId { get; }

    public string UpgradeCode { get; }

    public string UserName { get; }

    public IDictionary<string, string> Parameters { get; }
  }
}
