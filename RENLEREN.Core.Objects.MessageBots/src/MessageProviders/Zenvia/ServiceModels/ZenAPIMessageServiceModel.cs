/*
 * Holds one message taken from an incoming notification. Contents is typed as IZenviaContent, so
 * its items can be of different content classes, including ZenAPIUnknownContentServiceModel for
 * types the module does not know.
 */
using System;
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    /// <summary>
    /// The message carried by an incoming message notification.
    /// </summary>
    public class ZenAPIMessageServiceModel
    {
        public string Id { get; set; }

        public string From { get; set; }

        public string To { get; set; }

        public string Direction { get; set; }

        public string Channel { get; set; }

        public string IdRef { get; set; }

        public DateTime Timestamp { get; set; }

        public IList<IZenviaContent> Contents { get; set; }

        public ZenAPIVisitorServiceModel Visitor { get; set; }
    }
}
