/*
 * Message content carrying a raw JSON string, tagged with the type name "json"; the text is stored
 * as given, without parsing.
 */
namespace RENLEREN.Core.Objects.MessageBots.Contents
{
    public class MessageContentJson : IMessageContent
    {
        protected MessageContentJson()
        {
        }

        public MessageContentJson(string json)
        {
            this.Json = json;
        }

        public string Type => "json";
        public string Json { get; private set; }
    }
}
