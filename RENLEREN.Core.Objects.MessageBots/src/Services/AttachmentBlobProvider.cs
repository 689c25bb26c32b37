/*
 * Looks up an attachment by its blob hash in the injected blob manager and returns the content and
 * MIME type as an AttachmentBlob. A null blob manager is rejected when the object is constructed.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.Shared.Blobs;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
  public class AttachmentBlobProvider : IAttachmentBlobProvider
  {
    private readonly IBlobManager blobStore;

    public AttachmentBlobProvider(IBlobManager blobStore)
    {
      this.blobStore = blobStore ?? throw new ArgumentNullException(nameof(blobStore));
    }

    public AttachmentBlob Get(BlobHash blobHash)
    {
      var blobInfo = blobStore.GetBlob(blobHash);

      return new AttachmentBlob(blobInfo.Content, blobInfo.MimeType);
    }
  }
}
