/*
 * Represents one mail address with an optional display name, parsed from and formatted to the
 * "Name <address>" form.
 */
using System;
using System.Linq;

namespace RENLEREN.Core.Objects.MessageBots.Common
{
    public class MessageInfoAddress
    {
        protected MessageInfoAddress()
        {
        }

        internal MessageInfoAddress(string address, string displayName = null)
        {
            this.Address = address;
            this.DisplayName = displayName;
        }

        public string Address { get; private set; }
        public string DisplayName { get; private set; }

        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.Address) || string.IsNullOrEmpty(this.DisplayName))
                return this.Address ?? this.DisplayName;

            return $"{this.DisplayName} <{this.Address}>";
        }

        public static MessageInfoAddress Parse(string value)
        {
            string displayName, address;

            if (value.Contains("<"))
            {
                displayName = value.Substring(0, value.IndexOf("<")).TrimEnd();
                address = value.Substring(value.IndexOf("<")).Trim('<', '>', ' ');
            }
            else
            {
                displayName = null;
                address = value;
            }

            return new MessageInfoAddress(address, displayName);
        }
    }
}
