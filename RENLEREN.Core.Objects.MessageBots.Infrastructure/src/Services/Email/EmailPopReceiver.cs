using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System.Net;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Email
{
    using MailKit.Net.Pop3;

    /// <summary>
    /// Reads a POP3 mailbox without deleting anything and returns the UIDL of the last message
    /// handed on, so the next call resumes from it.
    /// </summary>
    public partial class EmailPopReceiver : IEmailIncomingClient
    {
        /// <summary>
        /// Mail is fetched over POP3 with MailKit's client.
        /// </summary>
        private readonly Pop3Client client;
        private readonly EmailIncomingSettings settings;

        public EmailPopReceiver(EmailIncomingSettings settings)
        {
            this.settings = settings;
            this.client = new Pop3Client { SslProtocols = EmailImapReceiver.ParseSslProtocols(settings.SslProtocols) };
            this.client.ServerCertificateValidationCallback += EmailImapReceiver.ServerCertificateValidationCallback;
        }

        /// <summary>
        /// POP3 keeps no dates to search by, so lastSync is not used: the scan starts at the message
        /// whose UIDL is lastUid (it is seen again, as with IMAP), or at the first one.
        /// </summary>
        public async Task<string> ReceiveAsync(DateTime? lastSync, string lastUid, Func<EmailMessageSummary, bool> filter, Action<MessagePrototype> saveMessageHandler, CancellationToken cancellationToken)
        {
            Guard.Argument(filter, nameof(filter)).Against.Null();
            Guard.Argument(saveMessageHandler, nameof(saveMessageHandler)).Against.Null();

            // Port 110 is the plain POP3 port, so it upgrades with STARTTLS, which the server must offer.
            if (settings.SSL)
                await client.ConnectAsync(settings.Server, settings.Port, settings.Port == 110 ? MailKit.Security.SecureSocketOptions.StartTls : MailKit.Security.SecureSocketOptions.SslOnConnect, cancellationToken);
            else
                await client.ConnectAsync(settings.Server, settings.Port, false, cancellationToken);

            try
            {
                client.AuthenticationMechanisms.Remove("XOAUTH2");
                await client.AuthenticateAsync(new NetworkCredential(settings.User, settings.Pwd), cancellationToken);

                var uids = await client.GetMessageUidsAsync(cancellationToken);
                string lastAccepted = null;

                for (int index = Math.Max(0, uids.IndexOf(lastUid)); index < uids.Count; index++)
                {
                    var headers = await client.GetMessageHeadersAsync(index, cancellationToken);
                    var references = MimeKit.Utils.MimeUtils.EnumerateReferences(headers[MimeKit.HeaderId.References] ?? string.Empty).ToArray();
                    var summary = new EmailMessageSummary((headers[MimeKit.HeaderId.MessageId] ?? string.Empty).Trim('<', '>'), references);

                    if (!filter(summary))
                        continue;

                    lastAccepted = uids[index];

                    saveMessageHandler(await EmailImapReceiver.CreateMessagePrototypeAsync(await client.GetMessageAsync(index, cancellationToken), cancellationToken));

                    if (cancellationToken.IsCancellationRequested)
                        break;
                }

                return lastAccepted;
            }
            finally
            {
                await client.DisconnectAsync(true, CancellationToken.None);
            }
        }
    }
}
