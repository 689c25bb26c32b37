/*
 * Turns Zenvia inbound-message webhooks into stored incoming messages. A message is created only
 * when nothing is stored yet under its Zenvia id and its direction is exactly "IN", so a
 * redelivered webhook adds nothing. Each content item becomes lines of readable text, and file
 * items are also downloaded, kept in the blob store and attached. The raw JSON is kept as the
 * message body next to the derived text. The new message inherits its request, inbox and outbox
 * either from the message it replies to (IdRef) or, failing that, from the latest sent or
 * delivered outgoing message between the same two addresses.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.WebHooks
{
    using RENLEREN.Core.Objects;
    using RENLEREN.Core.Objects.MessageBots.Contents;
    using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
    using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.Validators;
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;
    using RENLEREN.Core.Objects.MessageBots.Repositories;
    using RENLEREN.Core.Objects.MessageBots.Utils;
    using RENLEREN.Core.Objects.Shared.Blobs;
    using RENLEREN.Core.Objects.Shared.Media;
    using RENLEREN.Core.Objects.Shared.Serialization;
    using RENLEREN.Core.Objects.Shared.WebHooks;
    using RENLEREN.Core.Objects.Shared.Web;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class ZenAPIMessageWebHookHandler : IWebHookHandler
    {
        #region Fields...
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IBlobManager blobStore;
        private readonly IDownloader downloader;
        private readonly IJsonSerializer serializer;
        #endregion

        #region Constructor...
        /// <summary>
        /// A null dependency fails here with ArgumentNullException, not later while a webhook is
        /// being processed.
        /// </summary>
        public ZenAPIMessageWebHookHandler(
            IObjectsUnitOfWork unitOfWork,
            IBlobManager blobStore,
            IDownloader downloader,
            IJsonSerializer serializer)
        {
            this.unitOfWork = unitOfWork
                ?? throw new ArgumentNullException(nameof(unitOfWork));

            this.blobStore = blobStore
                ?? throw new ArgumentNullException(nameof(blobStore));

            this.downloader = downloader
                ?? throw new ArgumentNullException(nameof(downloader));

            this.serializer = serializer
                ?? throw new ArgumentNullException(nameof(serializer));
        }
        #endregion

        #region Implementation of IWebHookHandler...
        async Task IWebHookHandler.HandleAsync(IDictionary<string, string> headers, IDictionary<string, string> parameters, string json, CancellationToken cancellationToken)
        {
            Guard.Argument(json, nameof(json)).Against.Null();

            var data = this.serializer.Deserialize<ZenAPIWebHookMessageServiceModel>(json);

            // The raw JSON travels along because it becomes the stored message body.
            await this.HandleAsync(data, json, cancellationToken);
        }
        #endregion

        public async Task HandleAsync(ZenAPIWebHookMessageServiceModel data, string json, CancellationToken cancellationToken)
        {
            Guard.Argument(data, nameof(data)).Against.Null();

            ZenviaWebHookMessageServiceModelValidator.Validate(data);

            // The same id serves both as the duplicate-check key and as the provider id of the new
            // message.
            var messageProviderId = new MessageProviderId(data.Message.Id);

            var messageRepository = this.unitOfWork.GetRepository<IMessageRepository>();
            var message = messageRepository.GetByProviderId(ZenviaProviderConstants.ProviderName, messageProviderId);

            if (message == null)
            {
                // The comparison is case-sensitive, and any other direction value is ignored
                // without storing anything.
                if (data.Message.Direction == "IN")
                {
                    var requestContent = new MessageContentMixed();
                    var attachments = new List<MessageAttachment>();
                    var sb = new StringBuilder();

                    foreach (var item in data.Message.Contents)
                    {
                        if (item is ZenAPIFileContent fileContent)
                        {
                            // Every file is downloaded from FileUrl before it is stored. A
                            // malformed URL makes the Uri constructor throw, which aborts the
                            // webhook before the message is added.
                            var buffer = await this.downloader.DownloadAsync(new Uri(fileContent.FileUrl), cancellationToken);

                            var blobInfo = this.blobStore.SetBlob(MimeType.Parse(fileContent.FileMimeType), buffer);
                            // The reference points at the stored content by its hash, and its
                            // description records the provider message id and the file name.
                            var blobReference = this.blobStore.CreateBlobReference(blobInfo.Hash, MimeType.Parse(fileContent.FileMimeType), $"MessageProviderId: {data.Message.Id}, FileName: {fileContent.FileName}");

                            attachments.Add(new MessageAttachment(
                                BlobReferenceResourceName.CreateUri(blobReference, fileContent.FileName),
                                new AttachmentFileName(fileContent.FileName),
                                blobInfo.MimeType));

                            // A caption that is blank or just repeats the file name contributes
                            // only a space, so a file-only message ends up with no visible text
                            // after trimming.
                            if (string.IsNullOrWhiteSpace(fileContent.FileCaption) || fileContent.FileCaption == fileContent.FileName)
                            {
                                sb.Append(" ");
                            }
                            else
                            {
                                sb.AppendLine(fileContent.FileCaption);
                            }
                        }
                        else if (item is ZenAPILocationContent locationContent)
                        {
                            sb.AppendLine(MessageBotLocationParser.ParseLocation(
                                locationContent.Name,
                                locationContent.Address,
                                locationContent.Latitude,
                                locationContent.Longitude));
                        }
                        else if (item is ZenAPITextContent textContent)
                        {
                            sb.AppendLine(textContent.Text);
                        }
                        else if (item is ZenAPIContactsContent contactsContent)
                        {
                            if (contactsContent.Contacts?.Count > 0)
                            {
                                foreach (var contact in contactsContent.Contacts)
                                {
                                    // The labels are written in Portuguese as shown. A contact
                                    // without a name still yields a "Contato: " line with nothing
                                    // after it.
                                    sb.AppendLine($"Contato: {contact?.Name?.FormattedName}");

                                    if (contact?.Phones?.Count > 0)
                                    {
                                        sb.AppendLine($"Fone(s): {string.Join(", ", contact.Phones.Select(p => p.Phone))}");
                                    }

                                    if (contact?.Emails?.Count > 0)
                                    {
                                        sb.AppendLine($"E-mail(s): {string.Join(", ", contact.Emails.Select(p => p.Email))}");
                                    }
                                }
                            }
                        }
                        else if (item is ZenAPIUnknownContentServiceModel unknownContent)
                        {
                            // Content types the model does not recognise are kept as a placeholder
                            // line naming the type, so the reader sees that something arrived.
                            sb.AppendLine($"[mensagem do tipo '{unknownContent.Type}']");
                        }

                        // Cancellation is checked after each item and ends the handler quietly. No
                        // message is added, and blobs already stored stay in the blob store.
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                    }

                    // A builder holding only the space from a caption-less file is not empty, so
                    // it goes through trimming rather than becoming null. Null comes only when no
                    // item appended anything.
                    var messageText = sb.Length > 0 ? StringUtilities.TrimNewLines(sb.ToString().Trim()) : null;
                    var messageBody = new MessageBody(MimeType.Parse(ZenviaProviderConstants.WebHookMessageMimeType), json, messageText);

                    // The visitor's name, when present, labels the sender address and is used as
                    // the display value, falling back to the From number.
                    message = Message.CreateIN(
                        new MessageAddress(data.Message.From, data.Message.Visitor?.Name),
                        new MessageAddress(data.Message.To, null),
                        null,
                        null,
                        data.Message.Visitor?.Name ?? data.Message.From,
                        messageBody,
                        data.Message.Timestamp,
                        ZenviaProviderConstants.ProviderName,
                        MessageChannelConverter.Parse(data.Message.Channel),
                        messageProviderId,
                        null,
                        attachments);

                    // A reply carries IdRef. That id is recorded even when the referenced message
                    // is not stored here.
                    if (!string.IsNullOrEmpty(data.Message.IdRef))
                    {
                        message.AddReferencedProviderIds(new MessageProviderId(data.Message.IdRef));

                        // Request, inbox and outbox are each copied only when set on the
                        // referenced message, so any missing link stays unset.
                        var messageRef = messageRepository.GetByProviderId(ZenviaProviderConstants.ProviderName, new MessageProviderId(data.Message.IdRef));

                        if (messageRef != null)
                        {
                            if (messageRef.RequestId != null)
                            {
                                message.SetRequest(messageRef.RequestId);
                            }

                            if (messageRef.InboxId != null)
                            {
                                message.SetInbox(messageRef.InboxId);
                            }

                            if (messageRef.OutboxId != null)
                            {
                                message.SetOutbox(messageRef.OutboxId);
                            }
                        }
                    }
                    else
                    {
                        // With no reference, the latest outgoing message that is sent or delivered
                        // is used. This message's first recipient is passed before its sender, the
                        // reverse of the inbound order.
                        var messageLast = messageRepository.FindLatest(MessageStatusFilter.Sent | MessageStatusFilter.Delivered, ZenviaProviderConstants.ProviderName, MessageDirection.OUT, message.Recipient.First(), message.Sender);

                        if (messageLast != null)
                        {
                            if (messageLast.RequestId != null)
                            {
                                message.SetRequest(messageLast.RequestId);
                            }

                            if (messageLast.InboxId != null)
                            {
                                message.SetInbox(messageLast.InboxId);
                            }

                            if (messageLast.OutboxId != null)
                            {
                                message.SetOutbox(messageLast.OutboxId);
                            }
                        }
                    }

                    // The message is only added to the repository here; nothing in this handler
                    // commits the unit of work.
                    messageRepository.Add(message);
                }
            }
        }
    }
}
