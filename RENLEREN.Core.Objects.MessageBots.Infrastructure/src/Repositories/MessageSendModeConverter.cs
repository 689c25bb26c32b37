namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;

    internal static class MessageSendModeConverter
    {
        /// <summary>
        /// Null and any code other than 1 or 2 read as Undefined.
        /// </summary>
        public static MessageSendMode FromInt16(short? value)
        {
            switch (value)
            {
                case 1: return MessageSendMode.Immediate;
                case 2: return MessageSendMode.Deferred;
                default: return MessageSendMode.Undefined;
            }
        }

        public static short? ToInt16(MessageSendMode value)
        {
            switch (value)
            {
                case MessageSendMode.Immediate: return 1;
                case MessageSendMode.Deferred: return 2;
                // Undefined is stored as null, not as a code.
                default: return null;
            }
        }
    }
}
