/*
 * Message content carrying plain text, tagged with the type name "text"; the text is stored as
 * given.
 */
namespace RENLEREN.Core.Objects.MessageBots.Contents
{
    public class MessageContentText : IMessageContent
    {
        protected MessageContentText()
        {
        }

        public MessageContentText(string text)
        {
            this.Text = text;
        }

        public string Type => "text";
        public string Text { get; private set; }
    }
}
