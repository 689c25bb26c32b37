/*
 * Pulls new mail from an IMAP inbox and turns each message into a MessagePrototype. ReceiveAsync
 * connects through CreateClientAsync and AuthenticateAsync, picks the UIDs to examine from either
 * the last sync time or a saved UID cursor, and lets the caller's filter drop messages by their
 * headers. Each kept message is then downloaded, converted by CreateMessagePrototypeAsync and
 * handed to the save handler. The returned cursor, written as validity:id, is what
 * TryParseUniqueId reads on a later run, so both must keep that format. Each call opens and closes
 * its own connection; only the settings persist between calls.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.Shared.Files;
using RENLEREN.Core.Objects.Shared.Media;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    public class EmailImapReceiver : IEmailIncomingClient
    {
        /// <summary>
        /// Holds server, port, TLS and login data; when null, every ReceiveAsync fails inside
        /// CreateClientAsync.
        /// </summary>
        private readonly EmailIncomingSettings settings;

        public EmailImapReceiver(EmailIncomingSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>
        /// Returns the cursor of the highest UID that passed the filter, or null when none did.
        /// lastSync takes precedence: lastUid is read only when lastSync is set and the server
        /// lacks WITHIN.
        /// </summary>
        public async Task<string> ReceiveAsync(DateTime? lastSync, string lastUid, Func<EmailMessageSummary, bool> filter, Action<MessagePrototype> saveMessageHandler, CancellationToken cancellationToken)
        {
            Guard.Argument(filter, nameof(filter)).Against.Null();
            Guard.Argument(saveMessageHandler, nameof(saveMessageHandler)).Against.Null();

            using (var client = await CreateClientAsync(cancellationToken))
            {
                // Opened read-only, so the run cannot change the mailbox.
                await client.Inbox.OpenAsync(FolderAccess.ReadOnly, cancellationToken);

                IList<UniqueId> uids;
                IList<IMessageSummary> items;

                if (!lastSync.HasValue)
                {
                    // With no earlier sync every message in the inbox is listed, and only the
                    // filter keeps already stored ones out.
                    uids = await client.Inbox.SearchAsync(SearchQuery.All, cancellationToken);
                }
                else if (client.Capabilities.HasFlag(ImapCapabilities.Within))
                {
                    // The window is rounded up and widened by one second, so mail that came just
                    // after the last sync is found; a sync 3600.4 seconds ago searches the last
                    // 3602 seconds, and messages already stored are left out by the filter.
                    var seconds = (int)Math.Ceiling(DateTime.Now.Subtract(lastSync.Value).TotalSeconds) + 1;

                    uids = await client.Inbox.SearchAsync(SearchQuery.YoungerThan(seconds), cancellationToken);
                }
                else
                {
                    // Falls back to UID 1 of the current validity when the cursor is missing,
                    // malformed or from another UIDVALIDITY, since such UIDs no longer name the
                    // same messages; a cursor of 7:300 with validity now 8 rescans from 8:1.
                    if (!TryParseUniqueId(lastUid, out var minUid) || minUid.Validity != client.Inbox.UidValidity)
                        minUid = new UniqueId(client.Inbox.UidValidity, 1);

                    // The range includes minUid itself, so the message saved last time is listed
                    // again and only the filter keeps it from being saved twice.
                    uids = await client.Inbox.SearchAsync(SearchQuery.Uids(new UniqueIdRange(minUid, UniqueId.MaxValue)), cancellationToken);
                }

                // Only UIDs and headers are fetched here; full bodies are downloaded one by one
                // below, and only for messages the filter keeps.
                items = await client.Inbox.FetchAsync(uids, MessageSummaryItems.UniqueId | MessageSummaryItems.Headers, cancellationToken);

                UniqueId lastUniqueId = default;

                foreach (var item in items)
                {
                    MessagePrototype message;
                    if (filter != null)
                    {
                        // The filter sees the Message-Id with its angle brackets stripped, plus
                        // the ids from References.
                        var summary = new EmailMessageSummary(item.Headers["Message-Id"].Trim(new char[] { '<', '>' }), item.References.ToArray());

                        if (!filter(summary))
                            continue;
                    }

                    // Keeps the highest UID rather than the last one seen, since fetch results
                    // need not come in UID order; UIDs 7, 5, 9 give 9. If the download or save
                    // below throws, the exception leaves the method and no cursor is returned.
                    if (!lastUniqueId.IsValid || item.UniqueId > lastUniqueId)
                        lastUniqueId = item.UniqueId;

                    message = await CreateMessagePrototypeAsync(await client.Inbox.GetMessageAsync(item.UniqueId, cancellationToken), cancellationToken);

                    saveMessageHandler(message);

                    // Checked only after a message has been saved, so this check never stops
                    // partway through one; the token is also passed to the download itself.
                    if (cancellationToken.IsCancellationRequested)
                        break;
                }

                // A cancelled run still disconnects, so the cursor of the saved messages is returned.
                await client.DisconnectAsync(true, CancellationToken.None);

                // A cursor such as 8:412, the form TryParseUniqueId accepts.
                if (lastUniqueId.IsValid)
                    return $"{lastUniqueId.Validity}:{lastUniqueId.Id}";

                return null;
            }
        }

        /// <summary>
        /// Returns a connected, authenticated client that the caller owns; if connecting or logging
        /// in fails, the client is disposed before the exception propagates.
        /// </summary>
        private async Task<ImapClient> CreateClientAsync(CancellationToken cancellationToken)
        {
            if (settings is null)
                throw new InvalidOperationException("Missing incoming e-mail settings.");

            var client = new ImapClient
            {
                SslProtocols = ParseSslProtocols(settings.SslProtocols)
            };

            // Certificates are accepted only when validation reported no policy errors.
            client.ServerCertificateValidationCallback += ServerCertificateValidationCallback;

            try
            {
                // Port 143 is the plain IMAP port, so it upgrades with STARTTLS, which the server
                // must offer; any other port expects TLS from the first byte.
                if (settings.SSL)
                    await client.ConnectAsync(settings.Server, settings.Port, settings.Port == 143 ? MailKit.Security.SecureSocketOptions.StartTls : MailKit.Security.SecureSocketOptions.SslOnConnect, cancellationToken);
                else
                    await client.ConnectAsync(settings.Server, settings.Port, false, cancellationToken);

                await AuthenticateAsync(client, cancellationToken);
            }
            catch
            {
                client.Dispose();
                throw;
            }

            return client;
        }

        private async Task AuthenticateAsync(ImapClient client, CancellationToken cancellationToken)
        {
            // Removing XOAUTH2 from the offered mechanisms makes MailKit log in with user name and
            // password instead of trying the token-based mechanism.
            client.AuthenticationMechanisms.Remove("XOAUTH2");

            var credential = new NetworkCredential(settings.User, settings.Pwd);

            await client.AuthenticateAsync(credential, cancellationToken);
        }

        /// <summary>
        /// Turns protocol names into an SslProtocols flag set. Names are upper-cased and trimmed
        /// before matching, unknown ones are ignored, and a null array or no match yields None,
        /// which leaves the choice to the operating system. For example, "tls 1.2" and " Tls11"
        /// give Tls12 | Tls11, while "TLS 1.3" adds nothing.
        /// </summary>
        internal static System.Security.Authentication.SslProtocols ParseSslProtocols(params string[] protocolNames)
        {
            var result = System.Security.Authentication.SslProtocols.None;

            if (protocolNames != null)
            {
                foreach (var protocolName in protocolNames)
                {
                    switch (protocolName.ToUpper().Trim())
                    {
                        case "SSL2" or "SSL 2.0":
                            result |= System.Security.Authentication.SslProtocols.Ssl2;
                            break;
                        case "SSL3" or "SSL 3.0":
                            result |= System.Security.Authentication.SslProtocols.Ssl3;
                            break;
                        case "TLS" or "TLS 1.0":
                            result |= System.Security.Authentication.SslProtocols.Tls;
                            break;
                        case "TLS11" or "TLS 1.1":
                            result |= System.Security.Authentication.SslProtocols.Tls11;
                            break;
                        case "TLS12" or "TLS 1.2":
                            result |= System.Security.Authentication.SslProtocols.Tls12;
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies addresses, subject, id, date and references into the prototype, picks the body
        /// from the text parts, and stores attachments and inline parts as in-memory files.
        /// </summary>
        internal static async Task<MessagePrototype> CreateMessagePrototypeAsync(MimeMessage messageFromServer, CancellationToken cancellationToken)
        {
            string bodyPlainText = null;
            string bodyText = null;
            var mimeType = MimeType.Parse("text/plain");

            // Text parts are read in order: an HTML part always replaces the body, a plain part
            // becomes the body only if none is set yet, and RTF only if nothing is set. The last
            // plain part is also kept as the plain-text version. Plain then HTML gives an HTML
            // body with the plain text alongside; plain then RTF keeps the plain body.
            foreach (var part in messageFromServer.BodyParts.OfType<TextPart>())
            {
                if (part.IsHtml)
                {
                    bodyText = part.Text;
                    mimeType = MimeType.Parse("text/html");
                }
                else if (part.IsPlain)
                {
                    bodyPlainText = part.Text;
                    if (bodyText == null)
                        bodyText = part.Text;
                }
                else if (part.IsRichText)
                {
                    if (bodyText == null)
                    {
                        bodyText = part.Text;
                        mimeType = MimeType.Parse("application/rtf");
                    }
                }

            }

            // Date keeps the sender's clock time and drops the UTC offset, as
            // DateTimeOffset.DateTime does; Cc and Bcc are null rather than empty when absent.
            var message = new MessagePrototype
            {
                Sender = MessageAddress.Parse(messageFromServer.From.ToString()),
                Recipient = MessageAddressCollection.Parse(messageFromServer.To.ToString()),
                Cc = messageFromServer.Cc.Count > 0 ? MessageAddressCollection.Parse(messageFromServer.Cc.ToString()) : null,
                Bcc = messageFromServer.Bcc.Count > 0 ? MessageAddressCollection.Parse(messageFromServer.Bcc.ToString()) : null,
                Subject = messageFromServer.Subject,
                ProviderId = new MessageProviderId(messageFromServer.MessageId),
                Date = messageFromServer.Date.DateTime
            };

            // Reference ids are stored without angle brackets, the same form the filter summary
            // uses.
            if (messageFromServer.References?.Count > 0)
                message.AddProviderReferences([.. messageFromServer.References.Select(r => new MessageProviderId(r.Trim(new char[] { '<', '>' })))]);

            // When there is no text part at all, Body is left unset.
            if (bodyText != null)
                message.Body = new MessageBody(mimeType, bodyText, bodyPlainText);

            foreach (var attachment in messageFromServer.Attachments)
            {
                // The name comes from Content-Disposition, else from the Content-Type name
                // parameter, and may be null.
                string fileName = attachment.ContentDisposition?.FileName ?? attachment.ContentType.Name;

                using var ms = new MemoryStream();

                // An attached message is written out whole as MIME; other parts are decoded from
                // their transfer encoding into raw bytes.
                if (attachment is MessagePart rfc822)
                    await rfc822.Message.WriteToAsync(ms, cancellationToken);
                else
                    await (attachment as MimePart).Content.DecodeToAsync(ms, cancellationToken);

                message.AddFile(new ByteArrayFileInstance(ms.ToArray(), fileName, MimeType.Parse(attachment.ContentType.MimeType)));
            }

            // Parts whose disposition is inline are stored as files too, in addition to the
            // Attachments collection above, with the same naming and decoding rules.
            foreach (var part in messageFromServer.BodyParts)
            {
                if (part.ContentDisposition != null && part.ContentDisposition.Disposition == "inline")
                {
                    string fileName = part.ContentDisposition.FileName ?? part.ContentType.Name;

                    using var ms = new MemoryStream();

                    if (part is MessagePart rfc822)
                        await rfc822.Message.WriteToAsync(ms, cancellationToken);
                    else
                        await (part as MimePart).Content.DecodeToAsync(ms, cancellationToken);

                    message.AddFile(new ByteArrayFileInstance(ms.ToArray(), fileName, MimeType.Parse(part.ContentType.MimeType)));
                }
            }

            return message;
        }

        /// <summary>
        /// Reads a cursor of the form validity:id, digits only; "8:412" gives validity 8 and id
        /// 412, while null or any other text returns false with a default UniqueId.
        /// </summary>
        private bool TryParseUniqueId(string cursor, out UniqueId uid)
        {
            if (cursor != null)
            {
                var match = System.Text.RegularExpressions.Regex.Match(cursor, @"^(\d+)\:(\d+)$");
                if (match.Success)
                {
                    uid = new UniqueId(Convert.ToUInt32(match.Groups[1].Value), Convert.ToUInt32(match.Groups[2].Value));
                    return true;
                }
            }

            uid = default;
            return false;
        }

        /// <summary>
        /// Accepts the server certificate only when the platform's checks found no chain, name or
        /// availability error.
        /// </summary>
        internal static bool ServerCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
