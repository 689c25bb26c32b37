/*
 * Carries a blob's hash, MIME type and bytes together, as BlobManager returns them from its reads
 * and from SetBlob. None of the three may be null.
 */
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// A stored blob: its hash, MIME type and content.
    /// </summary>
    public class BlobInfo
    {
        public BlobInfo(BlobHash hash, MimeType mimeType, byte[] content)
        {
            Guard.Argument(hash, nameof(hash)).Against.Null();
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();
            Guard.Argument(content, nameof(content)).Against.Null();

            this.Hash = hash;
            this.MimeType = mimeType;
            this.Content = content;
        }

        public BlobHash Hash { get; }

        public MimeType MimeType { get; }

        /// <summary>
        /// The array is kept as passed, so later changes the caller makes to it show through this
        /// property.
        /// </summary>
        public byte[] Content { get; }
    }
}
