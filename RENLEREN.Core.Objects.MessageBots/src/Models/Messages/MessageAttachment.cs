/*
 * Describes a file attached to a message by its URI, name and MIME type, all of which are
 * required. Its identity is the owning Message plus the absolute URI, which is why Message sets
 * the back-reference and checks for duplicates on the same URI form.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageAttachment : Entity
    {
        public MessageAttachment(Uri fileUri, AttachmentFileName fileName, MimeType mimeType)
        {
            Guard.Argument(fileUri, nameof(fileUri)).Against.Null();

            Guard.Argument(fileName, nameof(fileName)).Against.Null();
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();

            FileUri = fileUri;
            FileName = fileName;
            MimeType = mimeType;
        }

        public Message Message { get; internal set; }

        public Uri FileUri { get; }
        public AttachmentFileName FileName { get; }
        public MimeType MimeType { get; }

        public override string ToString()
        {
            return FileUri.ToString();
        }

        protected override IEnumerable<object> GetIdentityComponents()
        {
            // Message stays null until the owning message assigns it, so before then the identity
            // holds a null owner.
            yield return Message;

            yield return FileUri.AbsoluteUri;
        }
    }
}
