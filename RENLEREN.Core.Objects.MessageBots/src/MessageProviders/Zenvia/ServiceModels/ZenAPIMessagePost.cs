/*
 * An outgoing message with sender, recipient and content list, set once in the constructor. The
 * list is stored as passed, so later changes to the caller's list show through. ToString gives,
 * for example, "A => B".
 */
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    internal class ZenAPIMessagePost
    {
        public ZenAPIMessagePost(string from, string to, IList<IZenviaContent> contents)
        {
            From = from;
            To = to;
            Contents = contents;
        }

        public string From { get; }

        public string To { get; }

        public IList<IZenviaContent> Contents { get; }

        public override string ToString() => $"{From} => {To}";
    }
}
