/*
 * Describes a selection of email messages by one criterion per filter: all messages, messages
 * referencing given IDs, messages whose IDs are excluded, or a caller-supplied predicate over
 * EmailMessageSummary. Each static factory sets only its own criterion and leaves the rest at
 * their defaults: All false, both lists empty and Predicate null.
 */
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailMessageFilter
    {
        public bool All { get; private set; }

        public System.Func<EmailMessageSummary, bool> Predicate { get; private set; }

        public static EmailMessageFilter FindAll()
        {
            return new EmailMessageFilter()
            {
                All = true
            };
        }

        /// <summary>
        /// The IDs are copied into a new list, so later changes to the passed array do not affect
        /// the filter. A null array throws from the List constructor.
        /// </summary>
        public static EmailMessageFilter FindReferences(params string[] refMessageIds)
        {
            return new EmailMessageFilter
            {
                ReferencesTo = new List<string>(refMessageIds)
            };
        }

        public static EmailMessageFilter FindExclude(params string[] messageIds)
        {
            return new EmailMessageFilter
            {
                ExcludedMessageId = new List<string>(messageIds)
            };
        }

        public EmailMessageFilter And(EmailMessageFilter filter)
        {
            if (filter == null)
            {
                throw new ArgumentNullException(nameof(filter));
            }

            return new EmailMessageFilter()
            {
                All = filter.All,
                ReferencesTo = filter.ReferencesTo,
                ExcludedMessageId = filter.ExcludedMessageId
            };
        }

        public static EmailMessageFilter FindPredicate(Func<EmailMessageSummary, bool> predicate)
        {
            return new EmailMessageFilter()
            {
                Predicate = predicate
            };
        }

        /// <summary>
        /// Both lists start empty rather than null.
        /// </summary>
        public IList<string> ExcludedMessageId { get; private set; } = new List<string>();

        public IList<string> ReferencesTo { get; private set; } = new List<string>();
    }
}
