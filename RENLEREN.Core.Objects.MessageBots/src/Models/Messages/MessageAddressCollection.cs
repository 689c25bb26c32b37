/*
 * Holds an ordered list of addresses and their comma-joined text. The text is built once in the
 * constructor and is the only part used for equality. Parse splits such text back into addresses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageAddressCollection : ValueObject, IEnumerable<MessageAddress>
    {
        private const char DELIMITER = ',';
        
        private readonly List<MessageAddress> addresses;

        public MessageAddressCollection() : this(new List<MessageAddress>()) { }
        public MessageAddressCollection(params MessageAddress[] addresses) : this(addresses.ToList()) { }

        public MessageAddressCollection(IList<MessageAddress> addresses)
        {
            Guard.Argument(addresses, nameof(addresses));

            // The list is copied, so later changes to the caller's list do not reach this
            // collection or its Value.
            this.addresses = new List<MessageAddress>(addresses);
            Value = string.Join(DELIMITER.ToString(), addresses.Select(a => a.AddressWithAlias));
        }

        public string Value { get; }
        public IReadOnlyCollection<MessageAddress> Addresses => addresses;

        public override string ToString()
        {
            return Value;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Value;
        }

        public static MessageAddressCollection Parse(string value)
        {
            Guard.Argument(value, nameof(value)).Against.NullOrWhiteSpace();

            var addresses = new List<MessageAddress>();
            // A comma inside a quoted alias does not separate addresses.
            foreach (var item in Regex.Split(value, DELIMITER + "(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)"))
            {
                addresses.Add(MessageAddress.Parse(item));
            }

            return new MessageAddressCollection(addresses);
        }

        public IEnumerator<MessageAddress> GetEnumerator()
        {
            return Addresses.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Addresses.GetEnumerator();
        }

        public static implicit operator string(MessageAddressCollection t) => t.Value;
    }    
}
