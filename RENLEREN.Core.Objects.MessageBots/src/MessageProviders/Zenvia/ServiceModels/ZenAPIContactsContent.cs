/*
 * A content item whose Type is always "contact" and which carries a list of contacts.
 */
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIContactsContent : IZenviaContent
    {
        public string Type => "contact";

        public IList<ZenAPIContact> Contacts { get; set; }
    }
}
