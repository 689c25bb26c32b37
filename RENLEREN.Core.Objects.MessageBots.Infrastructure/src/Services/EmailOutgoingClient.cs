/*
 * Sends messages over SMTP. SendAsync builds a MimeMessage from a MessageInfo in CreateMessage,
 * reading per-message options from the JSON in MessageInfo.Settings. SendInternal then sends it
 * over one SmtpClient that is created on first use and kept for later sends. Attachments that
 * point at blobs are read from the blob store; others are downloaded and attached, or listed as
 * links in the body, depending on the settings. Dispose ends both the connection and the
 * downloader.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services
{
    using RENLEREN.Core.Objects.Shared.Blobs;
    using MailKit.Net.Smtp;
    using MimeKit;
    using MimeKit.Text;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Linq;
    using RENLEREN.Core.Objects.Shared.Serialization;
    using RENLEREN.Core.Objects.MessageBots.Common;
    using Models.Messages;
    using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;

    internal class EmailOutgoingClient : IEmailOutgoingClient, IDisposable
    {
        private readonly IBlobManager blobStore;
        private readonly EmailOutgoingSettings settings;
        /// <summary>
        /// Used only for external attachments when ForceAttachments is set; this client owns it and
        /// disposes it in Dispose.
        /// </summary>
        private readonly FileDownloader downloader;
        private readonly IJsonSerializer serializer;
        /// <summary>
        /// Null until the first send and after Dispose; replaced whenever it is found disconnected.
        /// </summary>
        private SmtpClient client;

        public EmailOutgoingClient(IBlobManager blobStore, IJsonSerializer serializer, EmailOutgoingSettings settings)
        {
            this.blobStore = blobStore ?? throw new ArgumentNullException(nameof(blobStore));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));

            downloader = new FileDownloader();
        }


        /// <summary>
        /// Throws before any connection is made if messageInfo is null or CreateMessage rejects it;
        /// the returned id is the Message-Id header of the built message.
        /// </summary>
        public async Task<MessageProviderId> SendAsync(MessageInfo messageInfo, CancellationToken cancellationToken)
        {
            if (messageInfo == null)
                throw new ArgumentNullException(nameof(messageInfo));

            var mimeMessage = CreateMessage(messageInfo);

            await SendInternal(mimeMessage, cancellationToken);

            return new MessageProviderId(mimeMessage.MessageId);
        }

        private async Task SendInternal(MimeMessage mimeMessage, CancellationToken cancellationToken)
        {
            // The connection is created lazily and kept, so later sends skip connecting and
            // authenticating again; one the server has closed is replaced.
            if (client == null || !client.IsConnected)
            {
                // The old client is disposed before being replaced, so its socket is released.
                client?.Dispose();
                client = await CreateSmtpClientAsync(cancellationToken);
            }

            await client.SendAsync(mimeMessage, cancellationToken);
        }

        private async Task<SmtpClient> CreateSmtpClientAsync(CancellationToken cancellationToken)
        {
            // Server may be a host name or a URI; only its host is used, and the port always comes
            // from settings.Port.
            var uri = new UriBuilder(settings.Server)
            {
                Port = settings.Port
            };

            // This subclass disposes the content streams after each send, which releases the
            // MemoryStreams that CreateMessage creates.
            var client = new MailKitClientDisposeFix
            {
                SslProtocols = ParseSslProtocols(settings.SslProtocols),
                ServerCertificateValidationCallback = ServerCertificateCallback,
            };

            try
            {
                if (settings.SSL)
                {
                    // Port 465 takes TLS from the first byte; any other port upgrades with STARTTLS,
                    // which the server must offer.
                    await client.ConnectAsync(uri.Host, uri.Port, uri.Port == 465 ? MailKit.Security.SecureSocketOptions.SslOnConnect : MailKit.Security.SecureSocketOptions.StartTls, cancellationToken);
                }
                else
                {
                    // Without SSL the bool overload is called with false, so no TLS is set up at
                    // connect time.
                    await client.ConnectAsync(uri.Host, uri.Port, false, cancellationToken);
                }

                await AuthenticateAsync(client, cancellationToken);
            }
            catch
            {
                // A client that failed to connect or log in is disposed here, so SendInternal
                // never keeps a half-opened one and makes a new attempt on the next send.
                client.Dispose();
                throw;
            }

            return client;
        }

        private async Task AuthenticateAsync(SmtpClient client, CancellationToken cancellationToken)
        {
            // Forces the password login, as the receiver does.
            client.AuthenticationMechanisms.Remove("XOAUTH2");

            var credential = new NetworkCredential(settings.User, settings.Pwd);

            await client.AuthenticateAsync(credential, cancellationToken);
        }

        /// <summary>
        /// Uses the same matching as the receiver's parser: case and surrounding spaces are
        /// ignored, unknown names are skipped, and the result is None when nothing matches.
        /// </summary>
        private System.Security.Authentication.SslProtocols ParseSslProtocols(params string[] protocolNames)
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

        private bool ServerCertificateCallback(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// Fails with InvalidOperationException when the sender address is empty or no recipient
        /// has an address, and with EmailProviderException when a forced download fails.
        /// </summary>
        private MimeMessage CreateMessage(MessageInfo messageInfo)
        {
            var mimeMessage = new MimeMessage();
            var messageBody = new System.Text.StringBuilder();
            // Missing settings deserialize from an empty JSON object, so every option takes its
            // default.
            var messageSettings = serializer.Deserialize<EmailMessageSettings>(messageInfo.Settings ?? "{}");

            if (!string.IsNullOrEmpty(messageInfo.Sender?.Address))
                mimeMessage.From.Add(new MailboxAddress(messageInfo.Sender.DisplayName, messageInfo.Sender.Address));
            else
                throw ExceptionFactory.MessageWithNoSender();

            // Recipients with an empty address are skipped, so a list of only blank addresses also
            // ends in the no-recipient error below.
            if (messageInfo.Recipients?.Count > 0)
            {
                foreach (var recipient in messageInfo.Recipients.Where(r => !string.IsNullOrEmpty(r.Address)))
                    mimeMessage.To.Add(new MailboxAddress(recipient.DisplayName, recipient.Address));
            }

            if (mimeMessage.To.Count == 0)
                throw ExceptionFactory.MessageWithNoRecipient();

            if (messageInfo.Cc != null)
            {
                foreach (var recipient in messageInfo.Cc.Where(r => !string.IsNullOrEmpty(r.Address)))
                    mimeMessage.Cc.Add(new MailboxAddress(recipient.DisplayName, recipient.Address));
            }

            if (messageInfo.Bcc != null)
            {
                foreach (var recipient in messageInfo.Bcc.Where(r => !string.IsNullOrEmpty(r.Address)))
                    mimeMessage.Bcc.Add(new MailboxAddress(recipient.DisplayName, recipient.Address));
            }

            // Reply-To comes from the message settings, not from MessageInfo.
            if (messageSettings.ReplyTo != null)
                mimeMessage.ReplyTo.Add(new MailboxAddress(messageSettings.ReplyTo.DisplayName, messageSettings.ReplyTo.Address));

            mimeMessage.Priority = MessagePriority.Normal;
            mimeMessage.Subject = messageInfo.Subject;

            var messageBodyFormat = messageSettings.IsBodyHtml ? TextFormat.Html : TextFormat.Plain;

            messageBody.Append(messageInfo.Body);

            var externalAttachments = new List<MessageInfoAttachment>();
            var filesToAttach = new Multipart("mixed");
            // Reused for every attachment, since TryParse fills it by reference.
            BlobReferenceResourceName blobReference = default;

            // Attachments must not be null. Each URI that parses as a blob reference is attached
            // from the blob store; any other URI is set aside as external.
            foreach (var mailAttachment in messageInfo.Attachments)
            {
                if (!BlobReferenceResourceName.TryParse(mailAttachment.FileUri, ref blobReference))
                {
                    externalAttachments.Add(mailAttachment);
                    continue;
                }

                var blob = blobStore.GetBlobByReference(new BlobReferenceId(blobReference.BlobReferenceId));

                // Uses the blob's bytes and MIME type with the caller's file name.
                var attachment = new MimePart(blob.MimeType)
                {
                    FileName = mailAttachment.FileName,
                    Content = new MimeContent(new MemoryStream(blob.Content), ContentEncoding.Default)
                };

                filesToAttach.Add(attachment);
            }

            if (externalAttachments.Any())
            {
                // With ForceAttachments every external file is downloaded and attached; the first
                // failure aborts the whole message, wrapped with the failing URI.
                if (messageSettings.ForceAttachments)
                {
                    foreach (var item in externalAttachments)
                    {
                        MimeContent mimeContent;

                        try
                        {
                            mimeContent = new MimeContent(new MemoryStream(downloader.DownloadData(item.FileUri)), ContentEncoding.Default);
                        }
                        catch (Exception ex)
                        {
                            throw new EmailProviderException($"Não foi possível baixar o arquivo {item.FileUri}.", ex);
                        }

                        var attachment = new MimePart(item.MimeType)
                        {
                            FileName = item.FileName,
                            Content = mimeContent
                        };

                        filesToAttach.Add(attachment);
                    }
                }
                else
                {
                    // Otherwise the files are not attached but listed after the body as links,
                    // written in HTML or plain text to match the body format.
                    if (messageBodyFormat == TextFormat.Html)
                    {
                        messageBody
                            .AppendLine("<br><br>")
                            .AppendLine("<hr>")
                            .AppendLine("<br>")
                            .AppendLine("<b> Anexos </b>")
                            .AppendLine("<ul>");
                    }
                    else
                    {
                        messageBody
                            .AppendLine()
                            .AppendLine()
                            .AppendLine(new string('-', 50))
                            .AppendLine()
                            .AppendLine("Anexos:")
                            .AppendLine();
                    }

                    foreach (var item in externalAttachments)
                    {
                        if (messageBodyFormat == TextFormat.Html)
                        {
                            // File name and MIME type are HTML-encoded in the link text and
                            // attributes.
                            messageBody
                                .AppendLine("<li>")
                                .AppendLine($"<a href=\"{item.FileUri.AbsoluteUri}\" target=\"_blank\" title=\"Clique para abrir o arquivo.\"")
                                .AppendLine($" download=\"{WebUtility.HtmlEncode(item.FileName)}\"")
                                .AppendLine($" type=\"{WebUtility.HtmlEncode(item.MimeType)}\"")
                                .AppendLine(">")
                                .AppendLine(WebUtility.HtmlEncode(item.FileName))
                                .AppendLine("</a></li>");
                        }
                        else
                        {
                            messageBody
                                .AppendLine($"{item.FileName}: ")
                                .AppendLine(item.FileUri.AbsoluteUri ?? "")
                                .AppendLine();
                        }
                    }

                    if (messageBodyFormat == TextFormat.Html)
                        messageBody.AppendLine("</ul>");
                }
            }

            // The body part goes first in the multipart/mixed container, ahead of the attachments;
            // the message is multipart even when nothing is attached.
            filesToAttach.Insert(0, new TextPart(messageBodyFormat) { Text = messageBody.ToString() });

            mimeMessage.Body = filesToAttach;

            return mimeMessage;
        }

        /// <summary>
        /// Sends QUIT and closes the connection if one was opened, then disposes the downloader.
        /// </summary>
        public void Dispose()
        {
            if (client != null)
            {
                client.Disconnect(true);
                client.Dispose();
            }

            client = null;
            downloader.Dispose();
        }
    }
}
