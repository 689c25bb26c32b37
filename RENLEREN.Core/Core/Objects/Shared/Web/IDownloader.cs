namespace RENLEREN.Core.Objects.Shared.Web
{
    /// <summary>
    /// Downloads the content at a URI.
    /// </summary>
    public interface IDownloader
    {
        Task<byte[]> DownloadAsync(Uri uri, CancellationToken cancellationToken);
    }
}
