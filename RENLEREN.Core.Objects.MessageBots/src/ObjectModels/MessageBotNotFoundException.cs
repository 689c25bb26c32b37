/*
 * Exception raised when no message bot exists for a requested upgrade code.
 */
namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBotNotFoundException : InvalidOperationException
    {
        /// <summary>
        /// Private, so instances only come from Create with its fixed message.
        /// </summary>
        private MessageBotNotFoundException(string message) : base(message)
        {
        }

        public static MessageBotNotFoundException Create(string upgradeCode)
        {
            // Puts the upgrade code in quotes inside a Portuguese message stating that the message
            // bot was not found.
            return new MessageBotNotFoundException($"Bot de Mensagens '{upgradeCode}' não encontrado.");
        }
    }
}
