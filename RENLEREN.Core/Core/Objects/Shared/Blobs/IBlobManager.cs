using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// Content-addressed blob store with named references to stored blobs.
    /// </summary>
    public interface IBlobManager
    {
        /// <summary>
        /// The blob with this hash, or null when there is none.
        /// </summary>
        BlobInfo GetBlob(BlobHash hash);

        /// <summary>
        /// The blob a reference points to, with the reference's MIME type, or null when there is no such reference.
        /// </summary>
        BlobInfo GetBlobByReference(BlobReferenceId id);

        /// <summary>
        /// Stores the content under its SHA-1 hash; storing the same content again keeps the first copy.
        /// </summary>
        BlobInfo SetBlob(MimeType mimeType, byte[] content);

        /// <summary>
        /// Creates a new reference to a stored blob and returns its id (a Guid in string form), as taken by
        /// BlobReferenceResourceName.CreateUri.
        /// </summary>
        string CreateBlobReference(BlobHash hash, MimeType mimeType, string referenceName);
    }
}
