/*
 * Mutable holder for the parts of a message: addresses, subject, body, date, files and provider
 * references. The two lists are fixed instances that callers fill through AddFile and
 * AddProviderReferences. The other properties can be set freely and are not validated.
 */
using System.Collections.Generic;
using RENLEREN.Core.Objects.Shared.Files;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessagePrototype
    {
        public IList<IFileInstance> Files { get; } = new List<IFileInstance>();
        public IList<MessageProviderId> References { get; } = new List<MessageProviderId>();

        public MessageAddress Sender { get; set; }
        public MessageAddressCollection Recipient { get; set; }

        public string Subject { get; set; }
        public MessageBody Body { get; set; }

        public MessageAddressCollection? Cc { get; set; }
        public MessageAddressCollection? Bcc { get; set; }

        public MessageProviderId? ProviderId { get; set; }
        public System.DateTime Date { get; set; }

        public void AddFile(IFileInstance file)
        {
            if (file is null) throw new System.ArgumentNullException(nameof(file));

            Files.Add(file);
        }

        /// <summary>
        /// Skips ids already in References, including repeats within the same call, so each id
        /// appears once by its own equality.
        /// </summary>
        public void AddProviderReferences(params MessageProviderId[] providerIds)
        {
            if (providerIds is null) throw new System.ArgumentNullException(nameof(providerIds));

            foreach (var item in providerIds)
            {
                if (!References.Contains(item)) References.Add(item);
            }
        }

        public override string ToString()
        {
            // Falls back to "sender => recipient" only when Subject is null; an empty subject
            // prints as empty.
            return Subject ?? $"{Sender} => {Recipient}";
        }
    }
}
