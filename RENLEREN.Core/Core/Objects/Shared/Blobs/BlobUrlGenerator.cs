/*
 * Builds download links from a base URL set once at construction. Each link appends the reference
 * Guid and, when a file name is given, the escaped name.
 */
namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// Download URLs of the form "&lt;base URL&gt;/&lt;reference id&gt;/&lt;escaped file name&gt;".
    /// </summary>
    public class BlobUrlGenerator : IBlobUrlGenerator
    {
        private readonly string baseUrl;

        public BlobUrlGenerator(string baseUrl)
        {
            Guard.Argument(baseUrl, nameof(baseUrl)).Against.NullOrWhiteSpace();

            // Trailing slashes are trimmed, so a base of "/files/" gives "/files/<id>" rather than
            // a double slash.
            this.baseUrl = baseUrl.TrimEnd('/');
        }

        public string GetDownloadUrl(BlobReferenceId referenceId, string fileName)
        {
            var url = this.baseUrl + "/" + referenceId.Value.ToString("D");
            // A null or empty name leaves the URL ending at the id. A name such as "a b.pdf"
            // becomes "a%20b.pdf".
            if (!string.IsNullOrEmpty(fileName))
                url += "/" + Uri.EscapeDataString(fileName);

            return url;
        }
    }
}
