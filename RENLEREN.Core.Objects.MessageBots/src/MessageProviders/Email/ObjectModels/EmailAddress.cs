/*
 * Editable value object pairing a mail address with a display name; GetAtomicValues yields the
 * address and then the name as the values the ValueObject base works from.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels
{
    public class EmailAddress : ValueObject
    {
        public EmailAddress()
        {
        }

        public EmailAddress(string address, string displayName)
        {
            this.Address = address;
            this.DisplayName = displayName;
        }

        public string Address { get; set; }
        public string DisplayName { get; set; }

        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return this.Address;
            yield return this.DisplayName;
        }
    }
}
