namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;

    internal static class MessageStatusConverter
    {
        /// <summary>
        /// Codes 1, 3 and 6 to 8 are unused; 0 and any unknown code read as WaitingSend.
        /// </summary>
        public static MessageStatus FromInt16(short number)
        {
            switch (number)
            {
                case 2: return MessageStatus.Sent;
                case 4: return MessageStatus.Delivered;
                case 5: return MessageStatus.Read;
                case 9: return MessageStatus.Error;
                default: return MessageStatus.WaitingSend;
            }
        }

        /// <summary>
        /// WaitingSend and any unlisted status are written as 0.
        /// </summary>
        public static short ToInt16(MessageStatus status)
        {
            switch (status)
            {
                case MessageStatus.Error: return 9;
                case MessageStatus.Read: return 5;
                case MessageStatus.Delivered: return 4;
                case MessageStatus.Sent: return 2;
                default: return 0;
            }
        }
    }
}
