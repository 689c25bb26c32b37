/*
 * Pulls replies into one email inbox. It reads the inbox's stored incoming settings and loads the
 * provider IDs of messages this inbox has already sent and received. A client from the factory
 * then fetches mail since the inbox's last position, and only mail that references a sent message
 * and is not yet stored gets through. SaveMessage turns each of those into an incoming message and
 * stores its attachments as blobs. On success the inbox position is updated, and on failure the
 * error is written to the inbox; in both cases the inbox is handed to its repository.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Files;
using RENLEREN.Core.Objects.Shared.Serialization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailInboxReceiver : IMessageInboxReceiver
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IBlobManager blobStore;
        private readonly IEmailIncomingClientFactory clientFactory;
        private readonly IJsonSerializer serializer;

        public EmailInboxReceiver(IObjectsUnitOfWork unitOfWork, IBlobManager blobStore, IEmailIncomingClientFactory clientFactory, IJsonSerializer serializer)
        {
            this.unitOfWork = unitOfWork ?? throw new System.ArgumentNullException(nameof(unitOfWork));
            this.blobStore = blobStore ?? throw new System.ArgumentNullException(nameof(blobStore));
            this.clientFactory = clientFactory ?? throw new System.ArgumentNullException(nameof(clientFactory));
            this.serializer = serializer ?? throw new System.ArgumentNullException(nameof(serializer));
        }

        public async Task ReceiveAsync(Models.MessageInboxes.MessageInbox inbox, CancellationToken cancellationToken)
        {
            var settings = serializer.Deserialize<EmailIncomingSettings>(inbox.Settings);

            // Both ID lists are read once before fetching, so the filter checks each fetched
            // message against that snapshot instead of querying per message. A failure here
            // propagates, because it happens outside the try.
            var outgoingProviderIds = await unitOfWork.GetRepository<IMessageRepository>()
               .ListProviderIdsAsync(
                    MessageStatusFilter.All,
                    MessageDirection.OUT,
                    inboxId: inbox.Id.Value);

            var incomingProviderIds = await unitOfWork.GetRepository<IMessageRepository>()
                .ListProviderIdsAsync(
                    MessageStatusFilter.All,
                    MessageDirection.IN,
                    inboxId: inbox.Id.Value);

            // The client is created after the look-ups, so one that fails leaves none behind.
            var client = clientFactory.Create(settings);
            try
            {
                // A message is accepted only if its references include the ID of a message sent
                // from this inbox and its own ID is not already stored as incoming. For example,
                // with sent ID "a" and stored incoming ID "b", a message "c" referencing "a" is
                // saved, while "b" referencing "a" is skipped.
                var result = await client.ReceiveAsync(
                    inbox.LastOccur,
                    inbox.LastMessageId,
                    m =>
                        outgoingProviderIds.Any(id => m.MessageIdReferences.Contains(id.Value))
                        && !incomingProviderIds.Any(id => id.Value == m.MessageId),
                    msg => SaveMessage(msg, inbox),
                    cancellationToken);
                inbox.Update(result);
            }
            catch (System.Exception ex)
            {
                // Any failure while receiving, including one thrown from SaveMessage, is recorded
                // on the inbox instead of propagating. In that case inbox.Update is skipped, so
                // the position is not advanced.
                inbox.SetError(ex.Message);
            }
            finally
            {
                this.clientFactory.Release(client);
            }

            // This runs after both success and failure, so either the new position or the error
            // reaches the repository. Nothing here commits the unit of work.
            unitOfWork.GetRepository<IMessageInboxRepository>().Update(inbox);
        }

        private void SaveMessage(MessagePrototype proto, Models.MessageInboxes.MessageInbox inbox)
        {
            Guard.Argument(proto, nameof(proto)).Against.Null();

            var attachments = new System.Collections.Generic.List<MessageAttachment>();

            // Each attachment is read fully into memory and stored as a blob. The blob's hash
            // anchors a blob reference named after the provider ID and file name, and the
            // attachment URI is built from that reference.
            foreach (IFileInstance attachmentFile in proto.Files)
            {
                BlobInfo blob;

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                using (System.IO.Stream stream = attachmentFile.CreateStream())
                {
                    stream.CopyTo(ms);
                    blob = this.blobStore.SetBlob(attachmentFile.MimeType, ms.ToArray());
                }

                var referenceName = $"MessageProviderId: {proto.ProviderId.Value}, FileName: {attachmentFile.Name}";

                var blobRef = blobStore.CreateBlobReference(blob.Hash, attachmentFile.MimeType, referenceName);

                var uri = BlobReferenceResourceName.CreateUri(blobRef, attachmentFile.Name);

                // The attachment's MIME type comes from the stored blob, not from the file.
                attachments.Add(new MessageAttachment(uri, new AttachmentFileName(attachmentFile.Name), blob.MimeType));
            }

            var message = Models.Messages.Message.CreateIN(
                        sender: proto.Sender,
                        recipient: proto.Recipient,
                        cc: proto.Cc,
                        bcc: proto.Bcc,
                        subject: proto.Subject,
                        body: proto.Body,
                        messageDate: proto.Date,
                        providerType: inbox.ProviderType,
                        channel: MessageChannel.Email,
                        providerId: proto.ProviderId,
                        inboxId: inbox.Id,
                        attachments);

            // A null References list makes this comparison false, so messages without references
            // are added with none.
            if (proto.References?.Count > 0)
            {
                message.AddReferencedProviderIds(proto.References.ToArray());
            }

            unitOfWork.GetRepository<IMessageRepository>().Add(message);
        }
    }
}
