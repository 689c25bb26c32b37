/*
 * Turns one message-bot step into an outgoing email message. HandleAsync only checks that the
 * provider is an EmailProvider and then hands off to CreateMessageInternal. That method works in
 * order: it resolves connection settings through the context, renders the body as text, HTML or a
 * location block, validates the body, builds message settings and readable text, and collects
 * generated attachments. It then creates the message for deferred sending. Outbox and optional
 * inbox prototypes, built by the two factories from the resolved connection settings, are placed
 * in the message's Temp slot.
 */
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Html;
using RENLEREN.Core.Objects.Shared.Media;
using RENLEREN.Core.Objects.Shared.Serialization;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailMessageBotExecutionHandler : IMessageBotExecutionHandler
    {
        /// <summary>
        /// Matches http, https and ftp URLs with one to three dotted labels before the last one, an
        /// optional path and an optional query; a tag that follows, such as an inserted break, ends
        /// the URL.
        /// </summary>
        private static readonly Regex RegexURL = new Regex(
            @"(?<Url>(?<Protocol>https?|ftp)://(?<Domain>(([\w\-]+)\.){1,3}([\w\-]+))(?<PathAndQuery>(/[^/?\s<]+)*/?(?<Query>\?[^/\s<]+)?)?)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private readonly IMessageBotAttachmentGenerator messageBotAttachmentGenerator;
        private readonly IJsonSerializer serializer;
        private readonly IHtmlToTextConverter htmlToTextConverter;
        private readonly MessageBotLocalization messageBotLocalization;
        private readonly EmailProviderLocalization emailLocalization;
        /// <summary>
        /// Both prototype factories are built here from the same hasher, serializer and
        /// localization instead of being injected.
        /// </summary>
        private readonly EmailInboxOutboxPrototypeFactory outboxFactory;
        private readonly EmailInboxPrototypeFactory inboxFactory;

        public EmailMessageBotExecutionHandler(
            IMessageBotAttachmentGenerator messageBotAttachmentGenerator,
            IJsonSerializer serializer,
            IHtmlToTextConverter htmlToTextConverter,
            IHashProvider hasher,
            MessageBotLocalization messageBotLocalization,
            EmailProviderLocalization emailLocalization)
        {
            this.messageBotAttachmentGenerator = messageBotAttachmentGenerator;
            this.serializer = serializer;
            this.htmlToTextConverter = htmlToTextConverter;
            this.messageBotLocalization = messageBotLocalization;
            this.emailLocalization = emailLocalization;
            this.outboxFactory = new EmailInboxOutboxPrototypeFactory(hasher, serializer, emailLocalization);
            this.inboxFactory = new EmailInboxPrototypeFactory(hasher, serializer, emailLocalization);
        }

        public async Task<Models.Messages.Message> HandleAsync(MessageBotContext context, CancellationToken cancellationToken)
        {
            Guard.Argument(context, nameof(context)).Against.Null();
            Guard.Argument(context.Provider, "context.Provider").Against.Null();

            // Any provider type other than EmailProvider is rejected, and its full type name is
            // put into the error.
            if (!(context.Provider is EmailProvider emailProv))
            {
                throw new InvalidOperationException("Invalid provider: " + context.Provider.GetType().FullName);
            }

            return await CreateMessageInternal(context, emailProv, context.Message, cancellationToken);
        }

        private async Task<Models.Messages.Message> CreateMessageInternal(MessageBotContext context, EmailProvider email, MessageBotMessage message, CancellationToken cancellationToken)
        {
            Guard.Argument(context, nameof(context)).Against.Null();
            Guard.Argument(email, nameof(email)).Against.Null();
            Guard.Argument(message, nameof(message)).Against.Null();

            // Outgoing settings are required because every message built here gets an outbox
            // prototype; Incoming is optional.
            if (email.Outgoing == null)
            {
                throw new EmailProviderException(this.emailLocalization.MissingOutgoingConfiguration());
            }

            // Each setting is first looked up in the context using the configured value as the
            // key, and the configured value is the fallback when that lookup fails. Logon, sender
            // and server settings fall back to the raw value, while recipients, subject and
            // reply-to fall back to context.Evaluate.
            if (!context.TryGetValue(email.Logon.User, out string user))
            {
                user = email.Logon.User;
            }
            if (!context.TryGetValue(email.Logon.Pwd, out string pwd))
            {
                pwd = email.Logon.Pwd;
            }

            if (!context.TryGetValue(email.From.Address, out string senderAddress))
            {
                senderAddress = email.From.Address;
            }
            if (!context.TryGetValue(email.From.DisplayName, out string senderAlias))
            {
                senderAlias = email.From.DisplayName;
            }
            if (!context.TryGetValue(email.To, out string to))
            {
                to = context.Evaluate(email.To);
            }
            if (!context.TryGetValue(email.CC, out string cc))
            {
                cc = context.Evaluate(email.CC);
            }
            if (!context.TryGetValue(email.Subject, out string subject))
            {
                subject = context.Evaluate(email.Subject);
            }
            // ReplyTo is optional, so its parts are read with ?. and may be null here. The
            // reply-to is applied later only when the resolved address is non-blank.
            if (!context.TryGetValue(email.ReplyTo?.Address, out string replyAddress))
            {
                replyAddress = context.Evaluate(email.ReplyTo?.Address);
            }
            if (!context.TryGetValue(email.ReplyTo?.DisplayName, out string replyDisplayName))
            {
                replyDisplayName = context.Evaluate(email.ReplyTo?.DisplayName);
            }
            if (!context.TryGetValue(email.Outgoing.Protocol, out string protocol))
            {
                protocol = email.Outgoing.Protocol;
            }
            if (!context.TryGetValue(email.Outgoing.Server, out string serverAddress))
            {
                serverAddress = email.Outgoing.Server;
            }
            // An unparsable port leaves port at 0, and an unparsable flag leaves ssl false,
            // because TryParse assigns the default on failure. For example, a configured port of
            // "abc" yields 0.
            if (!context.TryGetValue(email.Outgoing.Port, out int port))
            {
                int.TryParse(email.Outgoing.Port, out port);
            }
            if (!context.TryGetValue(email.Outgoing.EnableSsl, out bool ssl))
            {
                bool.TryParse(email.Outgoing.EnableSsl, out ssl);
            }
            if (!context.TryGetValue(email.Outgoing.SslProtocols, out string sslProtocols))
            {
                sslProtocols = email.Outgoing.SslProtocols;
            }

            EmailOutgoingSettings outgoingSettings = new EmailOutgoingSettings(protocol, serverAddress, port, ssl, user, pwd, ParseSslProtocols(sslProtocols));

            EmailIncomingSettings incomingSettings = null;
            // Incoming settings are built only when the provider has an Incoming section, and they
            // reuse the logon user and password resolved above.
            if (email.Incoming != null)
            {
                if (!context.TryGetValue(email.Incoming.Protocol, out string inboxProtocol))
                {
                    inboxProtocol = email.Incoming.Protocol;
                }
                if (!context.TryGetValue(email.Incoming.Server, out string inboxServer))
                {
                    inboxServer = email.Incoming.Server;
                }
                if (!context.TryGetValue(email.Incoming.Port, out int inboxPort))
                {
                    int.TryParse(email.Incoming.Port, out inboxPort);
                }
                if (!context.TryGetValue(email.Incoming.EnableSsl, out bool inboxSsl))
                {
                    bool.TryParse(email.Incoming.EnableSsl, out inboxSsl);
                }
                if (!context.TryGetValue(email.Incoming.SslProtocols, out string inboxSslProtocols))
                {
                    inboxSslProtocols = email.Incoming.SslProtocols;
                }

                incomingSettings = new EmailIncomingSettings(inboxProtocol, inboxServer, inboxPort, inboxSsl, user, pwd, ParseSslProtocols(inboxSslProtocols));
            }

            // rawBody keeps the evaluated text from before the HTML conversion, and
            // GenerateReadableText works from it, so inserted breaks and anchors never reach the
            // readable text.
            string body;
            string rawBody;
            if (message.ContentType == MessageContentType.Text)
            {
                body = context.Evaluate(message.Text);
                rawBody = body;

                if (email.IsBodyHtml)
                {
                    body = ConvertHtmlBody(body, email.ReplaceLineBreaks, email.ReplaceHyperlinks);
                }
            }
            else if (message.ContentType == MessageContentType.Location)
            {
                // A location needs both coordinates; if either is missing or cannot be parsed, the
                // message stops here with a localized error.
                if (!TryExtractLocation(context, message, out var lat, out var lng))
                {
                    throw new EmailProviderException(this.messageBotLocalization.MissingLocationCoordinates());
                }

                if (!context.TryGetValue(message.Location.Name, out string locationName))
                {
                    locationName = message.Location.Name;
                }
                if (!context.TryGetValue(message.Location.Address, out string locationAddress))
                {
                    locationAddress = message.Location.Address;
                }

                // When the body is HTML, the location block has a bold name, a linked address and
                // the bare map URL; otherwise it is three plain lines. Both forms end with the map
                // URL built from lat and lng.
                var sb = new StringBuilder();
                if (email.IsBodyHtml)
                {
                    sb.AppendLine("<p>");
                    sb.AppendLine("<b>" + locationName + "</b><br>");
                    sb.AppendLine($"<a href=\"https://maps.google.com/?ll={lat},{lng}\" title=\"Clique aqui para abrir o mapa\" target=\"_blank\">{locationAddress}</a>");
                    sb.AppendLine($"https://maps.google.com/?ll={lat},{lng}");
                    sb.AppendLine("</p>");
                }
                else
                {
                    sb.AppendLine("Local: " + locationName);
                    sb.AppendLine("Endereço: " + locationAddress);
                    sb.AppendLine($"https://maps.google.com/?ll={lat},{lng}");
                }

                body = sb.ToString();
                rawBody = body;
            }
            else
            {
                throw new EmailProviderException(this.emailLocalization.NotSupportedContentType(message.ContentType.ToString()));
            }

            // The check runs after conversion and location rendering, so a text message that
            // evaluates to blank or whitespace fails with the message's name in the error.
            if (string.IsNullOrWhiteSpace(body))
            {
                throw new EmailProviderException(this.messageBotLocalization.MessageTextMustBeSpecified(message.Name));
            }

            var messageSettings = new EmailMessageSettings(email.IsBodyHtml, email.ForceAttachments);
            // A reply-to is set only when the resolved address has non-whitespace content; a
            // display name on its own is ignored.
            if (!string.IsNullOrWhiteSpace(replyAddress))
            {
                messageSettings.ReplyTo = new MessageInfoAddress(replyAddress, replyDisplayName);
            }

            // The body MIME type depends only on IsBodyHtml, so a location body is text/html or
            // text/plain in the same way as a text body.
            MimeType mimeType = messageSettings.IsBodyHtml ? MimeType.Parse("text/html") : MimeType.Parse("text/plain");

            var readableText = GenerateReadableText(rawBody, mimeType);

            var messageAttachments = new System.Collections.Generic.List<MessageAttachment>();
            // Generated attachments are copied into message attachments with their URI, file name
            // and MIME type unchanged.
            foreach (var attachment in await this.messageBotAttachmentGenerator.GenerateAsync(context, cancellationToken))
            {
                messageAttachments.Add(new MessageAttachment(attachment.Uri, new AttachmentFileName(attachment.FileName), attachment.MimeType));
            }

            // An empty cc becomes null rather than an empty parsed collection, bcc is not set, and
            // the sender combines the resolved address with its alias.
            var msg = Models.Messages.Message.CreateOUT(
                sender: new MessageAddress(senderAddress, senderAlias),
                recipient: MessageAddressCollection.Parse(to),
                subject: subject,
                body: new MessageBody(mimeType, body, readableText),
                providerType: EmailProviderConstants.ProviderName,
                settings: this.serializer.Serialize(messageSettings),
                channel: MessageChannel.Email,
                sendMode: MessageSendMode.Deferred,
                cc: string.IsNullOrEmpty(cc) ? null : MessageAddressCollection.Parse(cc),
                bcc: null,
                attachments: messageAttachments);

            // The outbox prototype is always attached; the inbox prototype is attached only when
            // incoming settings were built.
            msg.Temp.Outbox = this.outboxFactory.Create(outgoingSettings);

            if (incomingSettings != null)
            {
                msg.Temp.Inbox = this.inboxFactory.Create(incomingSettings);
            }

            return msg;
        }

        private string ConvertHtmlBody(string body, bool replaceLineBreaks, bool replaceLinks)
        {
            // CRLF is collapsed to LF first so that each line break becomes a single <br>. For
            // example, "a\r\nb" becomes "a<br>", a newline, then "b", rather than two breaks.
            if (replaceLineBreaks)
            {
                body = body
                    .Replace("\r\n", "\n")
                    .Replace("\n", "<br>" + Environment.NewLine);
            }

            if (replaceLinks)
            {
                // Each URL match, query included, is wrapped in an anchor that opens in a new tab,
                // and the matched text serves as both href and label.
                body = RegexURL.Replace(body, @"<a target=""_blank"" rel=""noopener noreferrer"" href=""${Url}"">${Url}</a>");
            }

            return body;
        }

        private bool TryExtractLocation(MessageBotContext context, MessageBotMessage message, out double lat, out double lng)
        {
            // The outputs are zeroed first because out parameters must be assigned before the
            // early return.
            lat = 0;
            lng = 0;

            if (string.IsNullOrEmpty(message.Location?.Latitude) ||
                string.IsNullOrEmpty(message.Location?.Longitude))
            {
                return false;
            }

            // A coordinate comes from the context when the configured string is found there as a
            // key; otherwise it is parsed from the string with the invariant culture.
            if (!context.TryGetValue(message.Location.Latitude, out lat))
            {
                // Only a leading sign and a decimal point are allowed, so "-23.55" parses, while
                // "-23,55", "1e3" and text with surrounding spaces fail.
                if (!double.TryParse(message.Location.Latitude,
                                     style: System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign,
                                     provider: System.Globalization.CultureInfo.InvariantCulture,
                                     out lat))
                {
                    return false;
                }
            }

            if (!context.TryGetValue(message.Location.Longitude, out lng))
            {
                if (!double.TryParse(message.Location.Longitude,
                                     style: System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign,
                                     provider: System.Globalization.CultureInfo.InvariantCulture,
                                     out lng))
                {
                    return false;
                }
            }

            return true;
        }

        private string GenerateReadableText(string body, MimeType mimeType)
        {
            string readableText;

            // Readable text is produced only for an HTML MIME type with a non-null body, and plain
            // text returns null. If the converter fails, its exception is rethrown wrapped, with
            // the original as the inner exception.
            if ("html".Equals(mimeType.SubType) && body != null)
            {
                try
                {
                    readableText = this.htmlToTextConverter.GetText(body);
                }
                catch (Exception ex)
                {
                    throw new Exception("Fail to convert html do text.", ex);
                }
            }
            else
            {
                return null;
            }

            return readableText;
        }

        private static string[] ParseSslProtocols(string raw)
        {
            // Null or empty input gives an empty array. Otherwise entries are trimmed and
            // case-insensitive duplicates are removed, so "Tls12, tls12 ,Tls13" yields two
            // entries.
            if (string.IsNullOrEmpty(raw))
            {
                return new string[0];
            }

            return raw.Split(',').Select(s => s.Trim()).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }
}
