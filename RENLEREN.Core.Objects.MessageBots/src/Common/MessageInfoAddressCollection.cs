/*
 * Mutable list of addresses, built either around an existing list or by parsing a comma-separated
 * string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RENLEREN.Core.Objects.MessageBots.Common
{
    public class MessageInfoAddressCollection : Collection<MessageInfoAddress>
    {
        /// <summary>
        /// Wraps the given list rather than copying it.
        /// </summary>
        public MessageInfoAddressCollection(IList<MessageInfoAddress> list) : base(list)
        {
        }

        public static MessageInfoAddressCollection Parse(string emailList)
        {
            var addresses = new List<MessageInfoAddress>();
            foreach (var value in emailList.Split(Separator))
                if (!string.IsNullOrWhiteSpace(value))
                    addresses.Add(MessageInfoAddress.Parse(value.Trim()));

            return new MessageInfoAddressCollection(addresses);
        }

        private const Char Separator = ',';
    }
}
