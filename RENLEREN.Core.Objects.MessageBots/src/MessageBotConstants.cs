/*
 * Holds the fixed identifiers that the configurator's descriptor uses for the message bot type.
 */
namespace RENLEREN.Core.Objects.MessageBots
{
    public class MessageBotConstants
    {
        public const string TypeName = "RENLEREN.MessageBot";
        public const string TypeInitials = "MSB";
    }
}
