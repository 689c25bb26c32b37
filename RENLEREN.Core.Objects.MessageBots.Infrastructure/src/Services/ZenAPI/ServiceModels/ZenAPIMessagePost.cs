/*
 * Request body of one message send: the sender, a single recipient address and the ordered content
 * items. ZenAPIClient serializes it into the POST payload.
 */
using System.Collections.Generic;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    internal class ZenAPIMessagePost {

        public ZenAPIMessagePost(string from, string to, IList<IZenviaContent> contents) {
            this.From = from;
            this.To = to;
            this.Contents = contents;
        }

        public string From { get; }
        public string To { get; }
        public IList<IZenviaContent> Contents { get; }

        /// <summary>
        /// Gives only the route, such as "A =&gt; B"; To can be null when the message had no
        /// recipients.
        /// </summary>
        public override string ToString() {
            return $"{From} => {To}";
        }

    }

}
