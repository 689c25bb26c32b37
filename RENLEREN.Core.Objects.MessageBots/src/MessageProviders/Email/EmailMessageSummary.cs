/*
 * Holds an email's message ID and the IDs of the messages it references.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public struct EmailMessageSummary
    {
        string[] _messageIdReferences;

        public EmailMessageSummary(string messageId, string[] referencesMessageId)
        {
            MessageId = messageId;
            _messageIdReferences = referencesMessageId;
        }

        public string MessageId { get; }

        public string[] MessageIdReferences
        {
            // A null or default references array is replaced by an empty one and stored, so the
            // getter never returns null.
            get { return _messageIdReferences ?? (_messageIdReferences = new string[0]); }
            set { _messageIdReferences = value; }
        }
    }
}
