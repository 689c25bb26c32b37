/*
 * Collects several contents in insertion order under a mixed MIME type; AddContent only appends,
 * and the Contents list itself stays open to direct changes.
 */
using System.Collections.Generic;

namespace RENLEREN.Core.Objects.MessageBots.Contents
{
    public class MessageContentMixed
    {
        public const string MimeType = "application/vnd.renleren.messages.contents.mixed+json";

        public void AddContent<T>(T content) where T : IMessageContent
        {
            this.Contents.Add(content);
        }

        public IList<IMessageContent> Contents { get; } = new List<IMessageContent>();
    }
}
