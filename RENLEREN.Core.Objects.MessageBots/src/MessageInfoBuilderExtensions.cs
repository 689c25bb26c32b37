/*
 * Fluent helpers that fill a MessageInfoBuilder with sender, subject, body, recipients, copies and
 * attachments. Each helper mutates the builder passed in and returns that same instance. Because
 * they are generic over TBuilder, a chain started on a derived builder keeps its derived type to
 * the end.
 */
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.Shared.Files;
using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots
{
    internal static class MessageInfoBuilderExtensions
    {
        /// <summary>
        /// Replaces any earlier sender, so only the last SetSender call in a chain survives; alias
        /// is optional and defaults to null.
        /// </summary>
        public static TBuilder SetSender<TBuilder>(this TBuilder builder, string address, string alias = null)
            where TBuilder : MessageInfoBuilder
        {
            builder.Sender = new MessageInfoAddress(address, alias);
            return builder;
        }

        /// <summary>
        /// Overwrites the subject with no validation, so null or empty strings are stored as given.
        /// </summary>
        public static TBuilder SetSubject<TBuilder>(this TBuilder builder, string subject)
            where TBuilder : MessageInfoBuilder
        {
            builder.Subject = subject;
            return builder;
        }

        /// <summary>
        /// Sets body text and its MIME type together so the two cannot get out of step through this
        /// helper.
        /// </summary>
        public static TBuilder SetBody<TBuilder>(this TBuilder builder, string body, MimeType mimeType)
            where TBuilder : MessageInfoBuilder
        {
            builder.Body = body;
            builder.BodyMimeType = mimeType;
            return builder;
        }

        /// <summary>
        /// Appends rather than replaces, so calling it twice with the same address yields two
        /// entries; relies on the builder's Recipients collection already existing.
        /// </summary>
        public static TBuilder AddRecipient<TBuilder>(this TBuilder builder, string address, string alias = null)
            where TBuilder : MessageInfoBuilder
        {
            builder.Recipients.Add(new MessageInfoAddress(address, alias));
            return builder;
        }

        /// <summary>
        /// Wraps the URI, file name and MIME type in one MessageInfoAttachment and appends it to
        /// the builder's attachment list.
        /// </summary>
        public static TBuilder AddAttachment<TBuilder>(this TBuilder builder, Uri fileUri, string fileName, MimeType mimeType)
            where TBuilder : MessageInfoBuilder
        {
            var attachment = new MessageInfoAttachment(fileUri, fileName, mimeType);
            builder.Attachments.Add(attachment);
            return builder;
        }

        public static TBuilder AddAttachment<TBuilder>(this TBuilder builder, IFileInstance fileInstance)
            where TBuilder : MessageInfoBuilder
        {
            return builder;
        }

        /// <summary>
        /// Appends a carbon-copy address; like AddRecipient it does no duplicate check.
        /// </summary>
        public static TBuilder AddCc<TBuilder>(this TBuilder builder, string address, string alias = null)
            where TBuilder : MessageInfoBuilder
        {
            builder.Cc.Add(new MessageInfoAddress(address, alias));
            return builder;
        }

        /// <summary>
        /// Appends a blind-copy address, following the same append-only rule as AddCc.
        /// </summary>
        public static TBuilder AddBcc<TBuilder>(this TBuilder builder, string address, string alias = null)
            where TBuilder : MessageInfoBuilder
        {
            builder.Bcc.Add(new MessageInfoAddress(address, alias));
            return builder;
        }
    }
}
