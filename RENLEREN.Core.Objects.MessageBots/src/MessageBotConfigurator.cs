/*
 * Registers the message bot object type by describing MessageBot with the shared type name, type
 * initials, a display name and version 1.0.0.
 */
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared;

namespace RENLEREN.Core.Objects.MessageBots
{
    public class MessageBotConfigurator : ObjectConfigurator
    {
        /// <summary>
        /// Builds the descriptor on each call from MessageBotConstants and the literal display
        /// name.
        /// </summary>
        public override ObjectTypeDescriptor GetDescritor()
        {
            return ObjectTypeDescriptor.Create<MessageBot>(
              MessageBotConstants.TypeName,
              MessageBotConstants.TypeInitials,
              "Bot de Mensagens",
              new Version(1,0,0));
        }
    }
}
