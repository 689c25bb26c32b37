/*
 * Collects the fields of a message bot request through settable properties and passes them, in
 * constructor order, to a new MessageBotRequest when Build is called.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders
{
   internal class MessageBotRequestBuilder
   {
      public MessageBotRequestId Id { get; set; }
      public UpgradeCode UpgradeCode { get; set; }
      public DateTime RequestTime { get; set; }
      public string UserName { get; set; }
      /// <summary>
      /// This list has no setter and is created with the builder, so callers add parameters to it
      /// instead of replacing it.
      /// </summary>
      public IList<MessageBotRequestParameter> Parameters { get; } = new List<MessageBotRequestParameter>();

      public MessageBotRequest Build()
      {
         return new MessageBotRequest(Id,
            UpgradeCode,
            RequestTime,
            UserName,
            Parameters);
      }
   }
}
