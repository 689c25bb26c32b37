using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN;
using RENLEREN.Core.Objects.Shared.Web;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    /// <summary>
    /// Wraps one lazily created WebClient shared by the download methods; it is created on first
    /// use and released by Dispose, after which a later call creates a new one.
    /// </summary>
    internal class FileDownloader : IDisposable, IDownloader {

        private WebClient client;

        public Stream GetStream(Uri address) {
            Guard.Argument(address, nameof(address)).Against.Null();

            if (client == null) {
                client = new WebClient();
            }

            // The caller owns the returned stream and must dispose it.
            return client.OpenRead(address);
        }

        public byte[] DownloadData(Uri address) {
            Guard.Argument(address, nameof(address)).Against.Null();

            if (client == null) {
                client = new WebClient();
            }

            return client.DownloadData(address);
        }

        public async Task<byte[]> DownloadAsync(Uri uri, CancellationToken cancellationToken) {
            Guard.Argument(uri, nameof(uri)).Against.Null();

            if (client == null) {
                client = new WebClient();
            }

            using (cancellationToken.Register(client.CancelAsync)) {
                return await client.DownloadDataTaskAsync(uri);
            }
        }

        public void Dispose() {

            if (client != null) {
                client.Dispose();
                client = null;
            }
        }

    }

}
