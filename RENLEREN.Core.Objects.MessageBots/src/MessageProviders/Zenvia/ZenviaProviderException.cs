/*
 * Exception for Zenvia provider failures, tagged with the provider name, with a helper that turns
 * a ZenAPI error code and message into one.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    /// <summary>
    /// Exceção lançada quando  a configuração do provedor de
    /// serviços de mensagem é inválida
    /// </summary>
    public class ZenviaProviderException : MessageProviderException
    {
        internal ZenviaProviderException(string message, Exception inner = null)
            : base(ZenviaProviderConstants.ProviderName, message, inner)
        { }

        public static ZenviaProviderException APIException(string code, string message, string details = null)
        {
            Guard.Argument(code, nameof(code)).Against.Null();
            Guard.Argument(message, nameof(message)).Against.Null();

            // For code '400' and message 'Bad request' the text is 'ZenAPI 400: Bad request';
            // details become an inner exception only when they are non-empty.
            return new ZenviaProviderException($"ZenAPI {code}: {message}", 
                !String.IsNullOrEmpty(details) 
                 ? new Exception(details)
                 : null);
        }
    }
}
