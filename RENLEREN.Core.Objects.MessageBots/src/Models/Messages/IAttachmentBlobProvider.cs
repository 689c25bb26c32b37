/*
 * Looks up an AttachmentBlob by its BlobHash.
 */
using RENLEREN.Core.Objects.Shared.Blobs;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages {
	public interface IAttachmentBlobProvider {
		AttachmentBlob Get(BlobHash blobHash);
	}

}
