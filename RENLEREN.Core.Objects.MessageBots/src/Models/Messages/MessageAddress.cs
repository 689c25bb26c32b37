/*
 * Parses and formats a single mail-style address with an optional display alias, building the
 * "Alias <address>" form once at construction. Equality compares Address and Alias, not the
 * formatted text.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages
{
    public class MessageAddress : ValueObject
    {
        public MessageAddress(string address, string? alias = null)
        {
            Guard.Argument(address, nameof(address)).Against.NullOrWhiteSpace();

            Address = address;
            Alias = alias;
            // An alias with a comma is quoted, so that a list of addresses splits back into the same
            // addresses.
            AddressWithAlias = string.IsNullOrEmpty(Alias) ? Address : Alias.Contains(',') ? $"\"{Alias}\" <{Address}>" : $"{Alias} <{Address}>";
        }

        public string AddressWithAlias { get; }
        public string Address { get; }
        public string? Alias { get; }

        public static MessageAddress Parse(string displayAddress)
        {
            Guard.Argument(displayAddress, nameof(displayAddress)).Against.NullOrWhiteSpace("Message address cannot be null or empty.");

            string? alias, address;

            var openBracketIndex = displayAddress.IndexOf("<");
            if (openBracketIndex != -1)
            {
                alias = displayAddress.Substring(0, openBracketIndex).Trim().Trim('"').Trim();
                address = displayAddress.Substring(openBracketIndex + 1).Trim(new char[] { '<', '>', ' ' });
            }
            else
            {
                alias = null;
                address = displayAddress.Trim();
            }

            return new MessageAddress(address, alias);
        }

        public override string ToString()
        {
            return AddressWithAlias;
        }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return Address;
            yield return Alias!;
        }

        public static implicit operator string(MessageAddress t) => t.AddressWithAlias;
        /// <summary>
        /// Lets a single address stand where a recipient collection is expected, wrapped as a
        /// one-item collection.
        /// </summary>
        public static implicit operator MessageAddressCollection(MessageAddress t) => new MessageAddressCollection(t);
    }
}
