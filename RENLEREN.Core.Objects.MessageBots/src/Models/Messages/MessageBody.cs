using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    /// <summary>
    /// Message content, held as raw value plus its MIME type and an optional plain-text form. This
    /// class has no value equality.
    /// </summary>
    public class MessageBody
    {
        /// <param name="mimeType">Ex.: text/plain</param>
        /// <param name="value">Could be a plain text or an encoded like base64</param>
        /// <param name="text">Plain text</param>
        public MessageBody(string mimeType, string value, string? text = null)
            : this(MimeType.Parse(mimeType), value, text)
        {
        }

        /// <param name="value">Could be a plain text or an encoded like base64</param>
        /// <param name="text">Plain text</param>
        public MessageBody(MimeType mimeType, string value, string? text = null)
        {
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();
            // Empty content is allowed; only null is rejected.
            Guard.Argument(value, nameof(value)).Against.Null();

            MimeType = mimeType;
            Value = value;
            Text = text;
        }

        public MimeType MimeType { get; }
        public string Value { get; }
        public string? Text { get; }

        /// <summary>
        /// Text is left null, so the plain-text form lives only in Value.
        /// </summary>
        public static MessageBody FromText(string text)
        {
            return new MessageBody("text/plain", text);
        }
    }
}
