namespace RENLEREN.Core.Objects.Shared.Blobs
{
    /// <summary>
    /// The URI of a blob reference, "blobref:&lt;guid&gt;" or "blobref:&lt;guid&gt;/&lt;escaped file name&gt;".
    /// </summary>
    public struct BlobReferenceResourceName
    {
        public const string Scheme = "blobref";

        public BlobReferenceResourceName(Guid blobReferenceId, string fileName)
        {
            this.BlobReferenceId = blobReferenceId;
            this.FileName = fileName;
        }

        public Guid BlobReferenceId { get; }

        /// <summary>
        /// The file name, or null when the URI has none.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Builds the URI of a blob reference id (as returned by IBlobManager.CreateBlobReference) and an optional file name.
        /// </summary>
        public static Uri CreateUri(string blobReference, string fileName = null)
        {
            Guard.Argument(blobReference, nameof(blobReference)).Against.NullOrWhiteSpace();

            if (!Guid.TryParse(blobReference, out var id))
                throw new ArgumentException($"'{blobReference}' is not a blob reference id.", nameof(blobReference));

            var text = Scheme + ":" + id.ToString("D");
            if (!string.IsNullOrEmpty(fileName))
                text += "/" + Uri.EscapeDataString(fileName);

            return new Uri(text, UriKind.Absolute);
        }

        /// <summary>
        /// Reads a blob reference URI into value; returns false, leaving value as it was, for any other URI.
        /// </summary>
        public static bool TryParse(Uri uri, ref BlobReferenceResourceName value)
        {
            if (uri == null || !uri.IsAbsoluteUri || !string.Equals(uri.Scheme, Scheme, StringComparison.OrdinalIgnoreCase))
                return false;

            var path = uri.GetComponents(UriComponents.Path, UriFormat.UriEscaped);
            var separator = path.IndexOf('/');
            var idText = separator >= 0 ? path.Substring(0, separator) : path;
            var fileName = separator >= 0 ? Uri.UnescapeDataString(path.Substring(separator + 1)) : null;

            if (!Guid.TryParse(idText, out var id))
                return false;

            value = new BlobReferenceResourceName(id, string.IsNullOrEmpty(fileName) ? null : fileName);
            return true;
        }

        public override string ToString()
        {
            return CreateUri(this.BlobReferenceId.ToString(), this.FileName).ToString();
        }
    }
}
