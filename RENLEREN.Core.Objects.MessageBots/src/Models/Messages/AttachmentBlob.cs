/*
 * Holds an attachment's raw bytes together with their MIME type. Value equality is taken over the
 * content and the MIME type together, and neither is validated on construction.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class AttachmentBlob : ValueObject
    {
        public AttachmentBlob(byte[] content, MimeType mimeType)
        {
            Content = content;
            MimeType = mimeType;
        }

        public byte[] Content { get; }
        public MimeType MimeType { get; }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Content;

            yield return MimeType;
        }
    }
}
