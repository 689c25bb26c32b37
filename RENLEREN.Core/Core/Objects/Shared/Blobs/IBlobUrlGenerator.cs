namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// Gives the public download URL of a blob reference.
    /// </summary>
    public interface IBlobUrlGenerator
    {
        string GetDownloadUrl(BlobReferenceId referenceId, string fileName);
    }
}
