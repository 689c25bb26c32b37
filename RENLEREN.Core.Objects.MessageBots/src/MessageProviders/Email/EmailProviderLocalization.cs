/*
 * Supplies the Portuguese user-facing texts for email provider validation and processing errors.
 * Every method is virtual, so a subclass can replace any text. The factory passes one injected
 * instance to its execution handler and validator, while the threader creates its own.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailProviderLocalization
    {
        public virtual string SenderAddressMustBeSpecified()
        {
            return "Endereço do remetente precisa ser informado.";
        }

        public virtual string RecipientMustBeSpecified()
        {
            return "Endereço do destinatário precisa ser informado.";
        }

        public virtual string LogonUserMustBeSpecified()
        {
            return "O usuário de logon precisa ser informado.";
        }

        public virtual string LogonPasswordMustBeSpecified()
        {
            return "A senha de logon precisa ser informada.";
        }

        public virtual string MissingOutgoingConfiguration()
        {
            return "As configurações de envio de e-mails não foram informadas.";
        }

        public virtual string OutgoingPortMustBeSpecified()
        {
            return "A porta do servidor de saída de e-mails precisa ser informada.";
        }

        /// <summary>
        /// The raw input is appended unchanged; a null port yields just the prefix, since string
        /// concatenation treats null as empty.
        /// </summary>
        public virtual string InvalidPortFormat(string port)
        {
            return "Formato de porta inválido: " + port;
        }

        public virtual string InvalidBooleanFormat(string value)
        {
            return "Formato booleano inválido: " + value;
        }

        public virtual string OutgoingServerMustBeSpecified()
        {
            return "O endereço do servidor de saída de e-mails precisa ser informado.";
        }

        public virtual string OutgoingProtocolMustBeSpecified()
        {
            return "O protocol de saída de e-mails precisa ser informado.";
        }

        public virtual string InvalidOutgoingProtocol(string protocol, params string[] validProtocols)
        {
            // The accepted protocols are appended only when the array is non-null and non-empty;
            // e.g. ("POP3", "SMTP") yields the base sentence followed by " Protocolo(s) aceito(s):
            // SMTP", while passing the protocol alone adds nothing.
            return "O protocol de saída de e-mails '" + protocol + "' é inválido." + (validProtocols != null && validProtocols.Length > 0 ? " Protocolo(s) aceito(s): " + string.Join(", ", validProtocols) : "");
        }

        public virtual string IncomingSettingsNotSpecified()
        {
            return "As configurações de entrada de e-mails não foram especificadas. Informe-as para receber as respostas dos e-mails enviados";
        }

        public virtual string IncomingProtocolMustBeSpecified()
        {
            return "O protocolo de entrada não foi especificado.";
        }

        public virtual string InvalidIncomingProtocol(string protocol, params string[] validProtocols)
        {
            // Same suffix rule as the outgoing variant: several accepted protocols are joined with
            // a comma and a space, e.g. "IMAP, POP3".
            return "O protocolo de entrada de e-mails '" + protocol + "' é inválido." + (validProtocols != null && validProtocols.Length > 0 ? " Protocolo(s) aceito(s): " + string.Join(", ", validProtocols) : "");
        }

        public virtual string IncomingServerMustBeSpecified()
        {
            return "O servidor de entrada de e-mails não foi informado.";
        }

        public virtual string IncomingPortMustBeSpecified()
        {
            return "A porta do servidor de entrada de e-mails não foi informada.";
        }

        public virtual string SubjectNotSpecified()
        {
            return "O assunto não foi especificado.";
        }

        public virtual string MissingRootMessageForThreadId(string messageId)
        {
            // Used by the threader when a root message cannot be found; the id is appended exactly
            // as the caller formatted it.
            return "Não foi possível gerar a 'Thread' de e-mail pois o ID da mensagem anscestral não foi encontrado. Id da mensagem: " + messageId;
        }

        public virtual string NotSupportedContentType(string contentType)
        {
            // The content type is placed in quotes by interpolation; a null value leaves the
            // quotes empty.
            return $"Tipo de conteúdo '{contentType}' não é suportado no envio de E-mails.";
        }

        public virtual string UnknownSslProtocol(string sslProtocol)
        {
            return $"Protocolo SSL '{sslProtocol}' desconhecido ou não suportado.";
        }
    }
}
