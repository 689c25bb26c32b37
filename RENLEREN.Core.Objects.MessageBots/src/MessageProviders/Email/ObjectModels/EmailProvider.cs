/*
 * Complete e-mail provider configuration: outgoing and incoming servers, logon, sender,
 * recipients, copy and reply-to addresses, subject and body-handling flags. Recipients and copies
 * are plain strings, while sender and reply-to are EmailAddress values.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels
{
    public class EmailProvider : ValueObject, IMessageProvider
    {
        /// <summary>
        /// Constant type name, which is also yielded as an atomic value.
        /// </summary>
        public string Type => "Email";
        public EmailOutgoing Outgoing { get; set; }
        public EmailIncoming Incoming { get; set; }
        public EmailLogon Logon { get; set; }
        public EmailAddress From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public EmailAddress ReplyTo { get; set; }
        public string Subject { get; set; }
        public bool IsBodyHtml { get; set; }
        public bool ForceAttachments { get; set; }
        public bool ReplaceHyperlinks { get; set; }
        public bool ReplaceLineBreaks { get; set; }

        /// <summary>
        /// Nested settings are yielded whole, each a ValueObject with its own atomic values, so a
        /// null section is yielded as null.
        /// </summary>
        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return this.Type;
            yield return this.Outgoing;
            yield return this.Incoming;
            yield return this.Logon;
            yield return this.From;
            yield return this.To;
            yield return this.CC;
            yield return this.ReplyTo;
            yield return this.Subject;
            yield return this.IsBodyHtml;
            yield return this.ForceAttachments;
            yield return this.ReplaceHyperlinks;
            yield return this.ReplaceLineBreaks;
        }
    }
}
