/*
 * Turns one bot message step into an outgoing Zenvia message without sending it. HandleAsync
 * resolves the channel, API token, sender and recipient, checks them, builds one body content from
 * the content type, and adds a file content for each generated attachment. The contents are
 * serialized to JSON as the stored message body, next to a readable text version. The result is
 * marked for deferred sending and carries an outbox prototype built from the channel, token and
 * sender.
 */
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.MessageBots.Models;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Media;
using RENLEREN.Core.Objects.Shared.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    public class ZenviaMessageBotExecutionHandler : IMessageBotExecutionHandler
    {
        #region [.ctor]

        private readonly IJsonSerializer serializer;
        private readonly IMessageBotAttachmentGenerator messageBotAttachmentGenerator;
        private readonly IMessageBotTemplateParserFactory templateParserFactory;
        private readonly IBlobUrlGenerator blobUrlGenerator;
        private readonly MessageBotLocalization messageBotLocalization;
        private readonly ZenviaProviderLocalization zenviaLocalization;
        /// <summary>
        /// Built in the constructor; the hash provider is used only to create it and is not kept as
        /// a field.
        /// </summary>
        private readonly ZenviaOutboxPrototypeFactory outboxPrototypeFactory;

        internal ZenviaMessageBotExecutionHandler(
            IJsonSerializer serializer,
            IMessageBotAttachmentGenerator messageBotAttachmentGenerator,
            IMessageBotTemplateParserFactory templateParserFactory,
            IBlobUrlGenerator blobUrlGenerator,
            IHashProvider hashProvider,
            MessageBotLocalization messageBotLocalization,
            ZenviaProviderLocalization zenviaLocalization)
        {
            Guard.Argument(serializer, nameof(serializer)).Against.Null();
            Guard.Argument(messageBotAttachmentGenerator, nameof(messageBotAttachmentGenerator)).Against.Null();
            Guard.Argument(templateParserFactory, nameof(templateParserFactory)).Against.Null();
            Guard.Argument(blobUrlGenerator, nameof(blobUrlGenerator)).Against.Null();
            Guard.Argument(hashProvider, nameof(hashProvider)).Against.Null();
            Guard.Argument(messageBotLocalization, nameof(messageBotLocalization)).Against.Null();
            Guard.Argument(zenviaLocalization, nameof(zenviaLocalization)).Against.Null();

            this.serializer = serializer;
            this.messageBotAttachmentGenerator = messageBotAttachmentGenerator;
            this.templateParserFactory = templateParserFactory;
            this.blobUrlGenerator = blobUrlGenerator;
            this.messageBotLocalization = messageBotLocalization;
            this.zenviaLocalization = zenviaLocalization;

            this.outboxPrototypeFactory = new ZenviaOutboxPrototypeFactory(hashProvider, serializer, zenviaLocalization);
        }

        #endregion

        /// <summary>
        /// The context must carry a ZenviaProvider; any other provider type fails at once, and the
        /// exception names that type in full.
        /// </summary>
        public async Task<Models.Messages.Message> HandleAsync(MessageBotContext context, CancellationToken cancellationToken)
        {
            Guard.Argument(context, nameof(context)).Against.Null();

            if (!(context.Provider is ZenviaProvider provider))
            {
                throw new InvalidOperationException($"Invalid provider: {context.Provider.GetType().FullName}");
            }

            var message = context.Message;
            // Each provider setting doubles as a context key: a string stored in the context under
            // that key wins, otherwise the setting's own text is used. A value that is found but
            // blank is kept, and it then fails the checks below.
            if (!context.TryGetValue<string>(provider.Channel, out var channel))
            {
                channel = provider.Channel;
            }

            if (!context.TryGetValue<string>(provider.APIToken, out var apiToken))
            {
                apiToken = provider.APIToken;
            }

            if (!context.TryGetValue<string>(provider.Sender, out var sender))
            {
                sender = provider.Sender;
            }

            if (!context.TryGetValue<string>(provider.Recipient, out var recipient))
            {
                recipient = provider.Recipient;
            }

            // A blank description falls back to the bot's display name.
            var description = message.Description;
            if (string.IsNullOrWhiteSpace(description))
            {
                description = context.MessageBot.DisplayName;
            }

            // The checks run in this order, so when both channel and sender are blank only the
            // channel error is raised.
            if (string.IsNullOrWhiteSpace(channel))
            {
                throw new ZenviaProviderException(this.zenviaLocalization.ChannelMustBeSpecified());
            }

            if (string.IsNullOrWhiteSpace(apiToken))
            {
                throw new ZenviaProviderException(this.zenviaLocalization.APITokenMustBeSpecified());
            }

            if (string.IsNullOrWhiteSpace(sender))
            {
                throw new ZenviaProviderException(this.zenviaLocalization.SenderMustBeSpecified());
            }

            if (string.IsNullOrWhiteSpace(recipient))
            {
                throw new ZenviaProviderException(this.zenviaLocalization.RecipientMustBeSpecified());
            }

            // Keep only the digits of the recipient number
            if (recipient != null)
            {
                // For example "(12) 345-678" becomes "12345678"; a recipient with no digits at all
                // becomes an empty string here, after the blank check.
                recipient = Regex.Replace(recipient, @"[^\d]", "");
            }

            // Exactly one body content comes from the content type, and attachment file contents
            // are appended after it, so the body is first in the post.
            var contents = new List<IZenviaContent>();
            switch (message.ContentType)
            {
                case MessageContentType.Text:
                    {
                        contents.Add(this.CreateTextBody(context, message, provider, channel));
                        break;
                    }
                case MessageContentType.Location:
                    {
                        contents.Add(this.CreateLocationBody(context, message, channel));
                        break;
                    }
                case MessageContentType.Template:
                    {
                        contents.Add(this.CreateTemplateBody(context, message));
                        break;
                    }
                default:
                    // Any other content type stops the handler before attachments are generated.
                    throw new NotImplementedException($"Content type '{message.ContentType}' not supported for Zenvia provider.");
            }

            var attachments = new List<MessageAttachment>();
            // Each generated attachment becomes a file content sent in the post and a
            // MessageAttachment on the stored message that keeps the prototype's original URI.
            var attachmentPrototypes = await this.messageBotAttachmentGenerator.GenerateAsync(context, cancellationToken);
            foreach (var attachmentPrototype in attachmentPrototypes)
            {
                string downloadUrl;
                var resource = default(BlobReferenceResourceName);
                // URIs that parse as blob reference names become download URLs from the blob URL
                // generator; any other URI is sent in its absolute form.
                if (BlobReferenceResourceName.TryParse(attachmentPrototype.Uri, ref resource))
                {
                    downloadUrl = this.blobUrlGenerator.GetDownloadUrl(new BlobReferenceId(resource.BlobReferenceId), resource.FileName);
                }
                else
                {
                    downloadUrl = attachmentPrototype.Uri.AbsoluteUri;
                }

                contents.Add(new ZenAPIFileContent(
                    downloadUrl,
                    attachmentPrototype.MimeType,
                    null,
                    attachmentPrototype.FileName));

                attachments.Add(new MessageAttachment(
                   attachmentPrototype.Uri,
                   new AttachmentFileName(attachmentPrototype.FileName),
                   attachmentPrototype.MimeType));
            }

            // The readable text is built from the same content list, in post order;
            // GenerateReadableTextAsync decides which kinds add text.
            var templateParser = this.templateParserFactory.Create(context);
            var contentsAsString = await this.GenerateReadableTextAsync(contents, templateParser, cancellationToken);

            var messagePost = new ZenAPIMessagePost(sender, recipient, contents);
            var messagePostJson = this.serializer.Serialize(messagePost);

            // The body pairs the serialized post, under the Zenvia message MIME type, with the
            // readable text; sender and digits-only recipient are parsed as addresses.
            var result = Models.Messages.Message.CreateOUT(
               MessageAddress.Parse(sender),
               new MessageAddressCollection(MessageAddress.Parse(recipient)),
               description,
               new MessageBody(
                   MimeType.Parse(ZenviaProviderConstants.MessageMimeType),
                   messagePostJson,
                   contentsAsString),
               ZenviaProviderConstants.ProviderName,
               null,
               MessageChannelConverter.Parse(channel),
               MessageSendMode.Deferred,
               null,
               null,
               null,
               attachments);

            // The outbox prototype holds channel, token and sender only; the recipient stays on
            // the message itself.
            var settings = new ZenviaProviderSettings(channel, apiToken, sender);
            result.Temp.Outbox = this.outboxPrototypeFactory.Create(settings);

            return result;
        }

        /// <summary>
        /// The message text goes through context.Evaluate, and the evaluated result, not the raw
        /// text, must be non-blank; otherwise the error names the message.
        /// </summary>
        private IZenviaContent CreateTextBody(MessageBotContext context, MessageBotMessage message, ZenviaProvider provider, string channel)
        {
            var text = context.Evaluate(message.Text);
            if (string.IsNullOrWhiteSpace(text))
            {
                throw new ZenviaProviderException(this.messageBotLocalization.MessageTextMustBeSpecified(message.Name));
            }

            var zenApiTextContent = new ZenAPITextContent(text);

            // SMS encoding is applied only when the resolved channel is SMS, compared without
            // regard to case.
            if ("SMS".Equals(channel, StringComparison.OrdinalIgnoreCase))
            {
                zenApiTextContent.ConfigureSMS(provider.SMSEncodingStrategy.ToString());
            }

            return zenApiTextContent;
        }

        /// <summary>
        /// Coordinates must resolve to numbers or the step fails; name and address use the same
        /// context-key-or-literal fallback as the provider settings.
        /// </summary>
        private IZenviaContent CreateLocationBody(MessageBotContext context, MessageBotMessage message, string channel)
        {
            if (!this.TryExtractLocation(context, message, out var lat, out var lng))
            {
                throw new ZenviaProviderException(this.messageBotLocalization.MissingLocationCoordinates());
            }

            if (!context.TryGetValue(message.Location.Name, out string name))
            {
                name = message.Location.Name;
            }

            if (!context.TryGetValue(message.Location.Address, out string address))
            {
                address = message.Location.Address;
            }

            // WhatsApp gets a native location content. Every other channel gets the same three
            // lines that MessageBotLocationParser builds, sent as plain text.
            if ("WhatsApp".Equals(channel, StringComparison.OrdinalIgnoreCase))
            {
                return new ZenAPILocationContent(lat, lng, name, address, null);
            }
            else
            {
                var content = new StringBuilder();
                content.AppendLine($"Local: {name}");
                content.AppendLine($"Endereço: {address}");
                content.AppendLine($"https://maps.google.com/?ll={lat.ToString(CultureInfo.InvariantCulture)},{lng.ToString(CultureInfo.InvariantCulture)}");

                return new ZenAPITextContent(content.ToString());
            }
        }

        /// <summary>
        /// The template id and each field value go through the context-key-or-literal lookup, and
        /// field values are then flattened to single-line text.
        /// </summary>
        private IZenviaContent CreateTemplateBody(MessageBotContext context, MessageBotMessage message)
        {
            if (!context.TryGetValue(message.Template.Id, out string templateId))
            {
                templateId = message.Template.Id;
            }

            if (string.IsNullOrWhiteSpace(templateId))
            {
                throw new ZenviaProviderException(this.messageBotLocalization.MessageTemplateIdMustBeSpecified(message.Name));
            }

            var contentTemplate = new ZenAPITemplateContent(templateId);

            foreach (var field in message.Template.Fields)
            {
                if (!context.TryGetValue(field.Value, out string fieldValue))
                {
                    fieldValue = field.Value;
                }

                fieldValue = NormalizeTemplateValue(fieldValue);

                // When a key repeats, the later field's value replaces the earlier one, so
                // duplicates keep the last value.
                if (contentTemplate.Fields.ContainsKey(field.Key))
                {
                    contentTemplate.Fields[field.Key] = fieldValue;
                }
                else
                {
                    contentTemplate.Fields.Add(field.Key, fieldValue);
                }
            }

            // Every field still holding null is collected, so one exception reports all missing
            // fields for the template at once.
            var fieldsNotFound =
                contentTemplate.Fields.Where(f => f.Value == null).Select(e => e.Key).ToArray();

            if (fieldsNotFound.Any())
            {
                throw new ZenviaProviderException(
                    this.messageBotLocalization.MessageTemplateFieldMissingException(
                        templateId,
                        fieldsNotFound));
            }

            return contentTemplate;
        }

        /// <summary>
        /// Line breaks of any style and tabs become single spaces; CRLF is folded to one break
        /// first, so it yields one space and not two. Then every run of three or more whitespace
        /// characters shrinks to exactly three spaces, and shorter runs stay. For example "a\r\nb"
        /// gives "a b", and "a" with six spaces before "b" gives "a", three spaces, "b". Null
        /// passes through unchanged.
        /// </summary>
        private static string NormalizeTemplateValue(string value)
        {
            if (value != null)
            {
                value = value.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", " ");
                value = value.Replace("\t", " ");
                value = Regex.Replace(value, @"\s{3,}", "   ");
            }

            return value;
        }

        /// <summary>
        /// Both coordinate texts must be present. Each is first looked up as a double in the
        /// context, using its text as the key, and otherwise parsed in invariant culture with only
        /// a leading sign and a decimal point allowed. So "-12.5" passes, while "1e3", "1,000" or
        /// surrounding spaces fail. On failure the outs may still hold a value that was already
        /// resolved.
        /// </summary>
        private bool TryExtractLocation(MessageBotContext context, MessageBotMessage message, out double lat, out double lng)
        {
            lat = 0;
            lng = 0;

            if (string.IsNullOrEmpty(message.Location?.Latitude) || string.IsNullOrEmpty(message.Location?.Longitude))
            {
                return false;
            }

            if (!context.TryGetValue(message.Location.Latitude, out lat)
                && !double.TryParse(message.Location.Latitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lat))
            {
                return false;
            }

            if (!context.TryGetValue(message.Location.Longitude, out lng)
                && !double.TryParse(message.Location.Longitude, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lng))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only template and location contents add text: templates are rendered by the parser from
        /// their id and fields, and locations by MessageBotLocationParser. Text and file contents
        /// add nothing. The pieces are joined with Environment.NewLine.
        /// </summary>
        private async Task<string> GenerateReadableTextAsync(IList<IZenviaContent> contents, IMessageBotTemplateParser templateParser, CancellationToken cancellationToken)
        {
            var textList = new List<string>();

            foreach (var content in contents)
            {
                // Cancellation ends the loop without throwing, and the text gathered so far is
                // still returned.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                if (content is ZenAPITemplateContent contentTemplate)
                {
                    var parsedContent = await templateParser.ParseAsync(contentTemplate.TemplateId, contentTemplate.Fields, cancellationToken);

                    textList.Add(parsedContent);
                }
                else if (content is ZenAPILocationContent contentLocation)
                {
                    textList.Add(MessageBotLocationParser.ParseLocation(contentLocation.Name, contentLocation.Address, contentLocation.Latitude, contentLocation.Longitude));
                }
            }

            return string.Join(Environment.NewLine, textList);
        }
    }
}
