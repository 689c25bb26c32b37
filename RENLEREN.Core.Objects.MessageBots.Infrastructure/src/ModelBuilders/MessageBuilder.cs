/*
 * Gathers every field of a Message through settable properties so a caller can fill them in any
 * order and then call Build once. Build passes each property to the Message constructor by name,
 * and it hands over the attachments list as the builder holds it at that moment. Only the two
 * timestamps have defaults, and every other property stays at its type default unless a caller
 * sets it.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.ModelBuilders
{
   public class MessageBuilder
   {
      public MessageId Id { get; set; }
      /// <summary>
      /// Defaults to the local clock time when the builder is created, not when Build runs, so a
      /// builder that is kept for a while yields an older timestamp unless this is set.
      /// </summary>
      public DateTime CreationTime { get; set; } = DateTime.Now;
      public MessageDirection Direction { get; set; }
      public MessageAddress Sender { get; set; }
      public MessageAddressCollection Recipient { get; set; }
      public MessageAddressCollection Cc { get; set; }
      public MessageAddressCollection Bcc { get; set; }
      public string Subject { get; set; }
      public MessageBody Body { get; set; }
      /// <summary>
      /// This list has no setter and starts empty, so attachments are added to it rather than
      /// assigned.
      /// </summary>
      public List<MessageAttachment> Attachments { get; } = new List<MessageAttachment>();
      public MessageStatus Status { get; set; }
      /// <summary>
      /// Has the same default as CreationTime: the local time when the builder was created, kept
      /// unless overwritten.
      /// </summary>
      public DateTime StatusChangedTime { get; set; } = DateTime.Now;
      public MessageSendMode SendMode { get; set; }
      public string Error { get; set; }
      public string ProviderType { get; set; }
      public string Settings { get; set; }
      public MessageChannel Channel { get; set; }
      public MessageProviderId ProviderId { get; set; }
      /// <summary>
      /// Passed to the constructor under the parameter name providerReferencedId, so a rename on
      /// either side has to keep the two matched.
      /// </summary>
      public MessageProviderId[] ReferencedProviderId { get; set; }
      public MessageInboxId InboxId { get; set; }
      public MessageOutboxId OutboxId { get; set; }
      public MessageBotRequestId RequestId { get; set; }

      /// <summary>
      /// Builds with named arguments, so the order of the constructor parameters does not matter.
      /// </summary>
      public Message Build()
      {
         return new Message(
            id: Id,
            creationTime: CreationTime,
            direction: Direction,
            sender: Sender,
            recipient: Recipient,
            cc: Cc,
            bcc: Bcc,
            subject: Subject,
            body: Body,
            status: Status,
            statusChangedTime: StatusChangedTime,
            sendMode: SendMode,
            error: Error,
            providerType: ProviderType,
            settings: Settings,
            channel: Channel,
            attachments: Attachments,
            providerId: ProviderId,
            providerReferencedId: ReferencedProviderId,
            requestId: RequestId,
            outboxId: OutboxId,
            inboxId: InboxId
         );
      }
   }
}
