/*
 * Per-message e-mail options: whether the body is HTML, whether attachments are forced, and an
 * optional reply-to address.
 */
using RENLEREN.Core.Objects.MessageBots.Common;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailMessageSettings
    {
        protected EmailMessageSettings()
        {
        }

        internal EmailMessageSettings(bool isBodyHtml = false, bool forceAttachments = false, MessageInfoAddress replyTo = null) : this()
        {
            this.IsBodyHtml = isBodyHtml;
            this.ForceAttachments = forceAttachments;
            this.ReplyTo = replyTo;
        }

        public bool IsBodyHtml { get; private set; }
        public bool ForceAttachments { get; private set; }
        /// <summary>
        /// Unlike the two flags, ReplyTo can still be changed after construction by code in the
        /// same assembly.
        /// </summary>
        public MessageInfoAddress ReplyTo { get; internal set; }
    }
}
