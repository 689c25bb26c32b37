using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    /// <summary>
    /// Request body for a send: sender, one recipient address and ordered content items.
    /// </summary>
    internal class ZenAPIMessagePost {

        public ZenAPIMessagePost(string from, string to, IList<IZenAPIContent> contents) {
            this.From = from;
            this.To = to;
            this.Contents = contents;
        }

        public string From { get; }
        public string To { get; }
        public IList<IZenAPIContent> Contents { get; }

        public override string ToString() {
            return $"{From} => {To}";
        }

    }

}
