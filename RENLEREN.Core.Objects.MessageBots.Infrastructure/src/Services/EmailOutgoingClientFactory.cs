/*
 * Creates SMTP clients for outgoing settings and gives each one the blob store and JSON serializer
 * held here. The protocol name is compared case-insensitively; any other value throws
 * NotImplementedException.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Serialization;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    public class EmailOutgoingClientFactory : IEmailOutgoingClientFactory
    {
        private readonly IBlobManager blobStore;
        private readonly IJsonSerializer serializer;

        public EmailOutgoingClientFactory(IBlobManager blobStore, IJsonSerializer serializer)
        {
            this.blobStore = blobStore ?? throw new ArgumentNullException(nameof(blobStore));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
        }

        /// <summary>
        /// Each call returns a new client with its own connection, opened on its first send.
        /// </summary>
        public IEmailOutgoingClient Create(EmailOutgoingSettings settings)
        {
            if ("SMTP".Equals(settings.Protocol, StringComparison.OrdinalIgnoreCase))
                return new EmailOutgoingClient(blobStore, serializer, settings);
            else
                throw new NotImplementedException("Protocol not supported: " + settings.Protocol);
        }

        /// <summary>
        /// Disposing the SMTP client ends its session and frees its downloader.
        /// </summary>
        public void Release(IEmailOutgoingClient client)
        {
            if (client is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
