using System;
using System.Linq;

using RENLEREN.Core.Objects.MessageBots.Models.Messages;



namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{

    /// <summary>
    /// Turns mail addresses into one stored form, so the same address compares and stores alike
    /// however it was typed.
    /// </summary>
    internal class MessageAddressNormalizer
    {
        public string Normalize(MessageAddress address)
        {
            if (address == null)
            {
                throw new ArgumentNullException(nameof(address));
            }

            return address.Address.Trim().ToLowerInvariant();
        }


        public string Normalize(MessageAddressCollection addresses)
        {
            if (addresses == null)
            {
                throw new ArgumentNullException(nameof(addresses));
            }

            return string.Join("; ", addresses.Addresses.Select(a => Normalize(a)));
        }

    }
}
