using System;
using System.IO;
using System.Net;
using RENLEREN;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    /// <summary>
    /// Wraps one lazily created WebClient shared by both download methods; it is created on first
    /// use and released by Dispose, after which a later call creates a new one.
    /// </summary>
    internal class FileDownloader : IDisposable {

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

        public void Dispose() {

            if (client != null) {
                client.Dispose();
                client = null;
            }
        }

    }

}
