/*
 * Holds a single shared contact: name, organization, birthday and image as single values, and
 * addresses, emails, instant-messaging accounts, phones and URLs as lists. Birthday stays a plain
 * string and is not parsed.
 */
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContact
    {
        public IList<ZenAPIContactAddress> Addresses { get; set; }

        public string Birthday { get; set; }

        public string ContactImage { get; set; }

        public IList<ZenAPIContactEmail> Emails { get; set; }

        public IList<ZenAPIContactIMS> Ims { get; set; }

        public ZenAPIContactName Name { get; set; }

        public ZenAPIContactOrg Org { get; set; }

        public IList<ZenAPIContactPhone> Phones { get; set; }

        public IList<ZenAPIContactUrl> Urls { get; set; }
    }
}
