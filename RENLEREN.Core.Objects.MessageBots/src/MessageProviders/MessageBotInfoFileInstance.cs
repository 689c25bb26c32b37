/*
 * Exposes one stored blob as a named, typed file: the constructor keeps the blob store, the blob's
 * hash, a MIME type and a name, and CreateStream reads the blob's content each time it is called.
 */
using System.IO;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Files;
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders
{
    internal class MessageBotInfoFileInstance : IFileInstance
    {
        private readonly IBlobManager blobStore;
        private readonly BlobHash blobHash;

        public MessageBotInfoFileInstance(IBlobManager blobStore, BlobHash blobHash, MimeType mimeType, string name)
        {
            Guard.Argument(blobStore, nameof(blobStore)).Against.Null();
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();
            Guard.Argument(name, nameof(name)).Against.NullOrWhiteSpace();

            this.blobStore = blobStore;
            this.blobHash = blobHash;
            this.MimeType = mimeType;
            this.Name = name;
        }

        public MimeType MimeType { get; }
        public string Name { get; }

        /// <summary>
        /// Looks the blob up again on every call and wraps its content in a new MemoryStream. It
        /// returns null, not an empty stream, when the store has no blob for the hash, so callers
        /// must check the result.
        /// </summary>
        public Stream CreateStream()
        {
            var blobInfo = this.blobStore.GetBlob(this.blobHash);

            if (blobInfo != null)
            {
                return new MemoryStream(blobInfo.Content);
            }
            else
            {
                return null;
            }
        }
        
        public override string ToString()
        {
            return this.Name;
        }
    }
}
