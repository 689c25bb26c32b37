/*
 * Maps the protocol named in incoming settings to a receiver, comparing case-insensitively; any
 * other value, null included, throws NotImplementedException.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    /// <summary>
    /// Creates incoming clients by protocol name: IMAP or POP.
    /// </summary>
    public class EmailIncomingClientFactory : IEmailIncomingClientFactory
    {
        public IEmailIncomingClient Create(EmailIncomingSettings settings)
        {
            if ("IMAP".Equals(settings.Protocol, StringComparison.OrdinalIgnoreCase))
                return new EmailImapReceiver(settings);
            else if ("POP".Equals(settings.Protocol, StringComparison.OrdinalIgnoreCase))
                return new Email.EmailPopReceiver(settings);
            else
                throw new NotImplementedException("Protocol not supported: " + settings.Protocol);
        }

        /// <summary>
        /// Disposes the client only if it is IDisposable; otherwise Release does nothing.
        /// </summary>
        public void Release(IEmailIncomingClient client)
        {
            if (client is IDisposable disposable)
                disposable.Dispose();
        }
    }
}
