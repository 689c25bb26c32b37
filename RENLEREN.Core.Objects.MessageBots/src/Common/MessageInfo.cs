/*
 * Holds a fully built outgoing message: sender, three address lists, subject, body with its MIME
 * type, a settings string and attachments. The internal constructor runs its checks first and only
 * then copies every sequence into a fresh list, so later changes to the caller's sequences do not
 * reach the message. All properties are get-only, and the lists are exposed as read-only
 * collections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots.Common
{
    public class MessageInfo
    {
        internal MessageInfo(
            MessageInfoAddress sender,
            IEnumerable<MessageInfoAddress> recipients,
            IEnumerable<MessageInfoAddress> cc,
            IEnumerable<MessageInfoAddress> bcc,
            string subject,
            string body,
            MimeType bodyMimeType,
            string settings,
            IEnumerable<MessageInfoAttachment> attachments
            )
        {
            // Only sender, recipients, body, MIME type and attachments are guarded, and recipients
            // must also hold at least one address.
            Guard.Argument(sender, nameof(sender)).Against.Null();
            Guard.Argument(recipients, nameof(recipients)).Against.NullOrEmpty();
            Guard.Argument(body, nameof(body)).Against.Null();
            Guard.Argument(bodyMimeType, nameof(bodyMimeType)).Against.Null();
            Guard.Argument(attachments, nameof(attachments)).Against.Null();


            this.Sender = sender;
            // ToList takes a snapshot first, and the collection then wraps that new list, so the
            // caller keeps no reference to it.
            this.Recipients = new MessageInfoAddressCollection(recipients.ToList());
            this.Cc = new MessageInfoAddressCollection(cc.ToList());
            this.Bcc = new MessageInfoAddressCollection(bcc.ToList());
            this.Subject = subject;
            this.Body = body;
            this.BodyMimeType = bodyMimeType;
            this.Settings = settings;
            this.Attachments = new List<MessageInfoAttachment>(attachments);
        }

        public MessageInfoAddress Sender { get; }
        public IReadOnlyCollection<MessageInfoAddress> Recipients { get; }
        public IReadOnlyCollection<MessageInfoAddress> Cc { get; }
        public IReadOnlyCollection<MessageInfoAddress> Bcc { get; }
        public string Subject { get; }
        public string Body { get; }
        public MimeType BodyMimeType { get; }
        public IReadOnlyCollection<MessageInfoAttachment> Attachments { get; }
        public string Settings { get; }

        public override string ToString() => this.Subject;
    }
}
