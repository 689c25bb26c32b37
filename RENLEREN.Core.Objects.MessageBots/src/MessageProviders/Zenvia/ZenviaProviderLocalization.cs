/*
 * Supplies the Portuguese error and warning texts that the Zenvia validator and prototype factory
 * report. Every method is virtual, so a subclass can return other wording or another language
 * without changing any caller.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    /// <summary>
    /// Container para textos de erro, validação, etc do Zenvia
    /// </summary>
    public class ZenviaProviderLocalization
    {
        public virtual string BaseUrlMustBeSpecified() => "Endereço base do ZenAPI precisa ser informado.";

        public virtual string ChannelMustBeSpecified() => "O canal de comunicação precisa ser informado.";

        /// <summary>
        /// Parameterized texts quote the value they reject, so a channel such as 'Fax' appears in
        /// quotes inside the message.
        /// </summary>
        public virtual string InvalidChannel(string channel) => $"O canal de comunicação '{channel}' é inválido.";

        public virtual string APITokenMustBeSpecified() => "O token da API precisa ser informado.";

        public virtual string SenderMustBeSpecified() => "O remetente da mensagem precisa ser informado.";

        public virtual string RecipientMustBeSpecified() => "O destinatário da mensagem precisa ser informado.";

        public virtual string WhatsAppChannelRequiresTemplateMessagesTypes() => "O canal de comunicação 'WhatsApp' requer mensagens do tipo 'Template'.";

        public virtual string MessageTypeNotSupportedByChannel(string channel, string messageType) => $"O canal de comunicação '{channel}' não suporta mensagens do tipo '{messageType}'.";       
    }
}
