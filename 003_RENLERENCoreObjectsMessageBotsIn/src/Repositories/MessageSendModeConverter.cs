namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;

    internal static class MessageSendModeConverter
    {
        /// <summary>
        /// Null and any code other than 1 or 2 read as Normal.
        /// </summary>
        public static MessageSendMode FromInt16(short? value)
        {
            switch (value)
            {
                case 1: return MessageSendMode.Asap;
                case 2: return MessageSendMode.Schedule;
                default: return MessageSendMode.Normal;
            }
        }

        public static short? ToInt16(MessageSendMode value)
        {
            switch (value)
            {
                case MessageSendMode.Asap: return 1;
                case MessageSendMode.Schedule: return 2;
                // Normal is stored as null, not as a code.
                default: return null;
            }
        }
    }
}
