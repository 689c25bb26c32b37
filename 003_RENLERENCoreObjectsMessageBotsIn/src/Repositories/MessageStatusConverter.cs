namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;

    internal static class MessageStatusConverter
    {
        /// <summary>
        /// Codes 4 to 8 are unused; 0 and any unknown code read as Pending.
        /// </summary>
        public static MessageStatus FromInt16(short number)
        {
            switch (number)
            {
                case 1: return MessageStatus.Sending;
                case 2: return MessageStatus.Sent;
                case 3: return MessageStatus.Deleted;
                case 9: return MessageStatus.Error;
                default: return MessageStatus.Pending;
            }
        }

        /// <summary>
        /// Pending and any unlisted status are written as 0.
        /// </summary>
        public static short ToInt16(MessageStatus status)
        {
            switch (status)
            {
                case MessageStatus.Error: return 9;
                case MessageStatus.Deleted: return 3;
                case MessageStatus.Sent: return 2;
                case MessageStatus.Sending: return 1;
                default: return 0;
            }
        }
    }
}
