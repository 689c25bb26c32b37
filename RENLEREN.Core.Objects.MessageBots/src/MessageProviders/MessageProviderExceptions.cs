/*
 * Defines the exceptions that message providers raise: a base exception that carries the provider
 * type, an error for when a provider type other than the expected one is given, and an
 * empty-message error built on the base.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders
{
    public class MessageProviderException : Exception
    {
        /// <summary>
        /// Throws if providerType is null or empty, so every instance and subclass names its
        /// provider.
        /// </summary>
        public MessageProviderException(string providerType, string message, Exception inner) : base(message, inner)
        {
            Guard.Argument(providerType, nameof(providerType)).Against.NullOrEmpty();

            ProviderType = providerType;
        }

        public string ProviderType { get; }
    }

    public class UnexpectedMessageProviderException : InvalidOperationException
    {
        private UnexpectedMessageProviderException(string message) : base(message)
        {
        }

        /// <summary>
        /// The constructor is private, so this is the only way to build one; the text names both
        /// the expected and the supplied provider type.
        /// </summary>
        public static UnexpectedMessageProviderException Create(string expectedProvider, string provider)
        {
            return new UnexpectedMessageProviderException($"O tipo de provedor de mensagens esperado é '{expectedProvider}', mas o provedor informado foi '{provider}'.");
        }
    }

    public class MessageProviderEmptyMessageException : MessageProviderException
    {
        protected MessageProviderEmptyMessageException(string providerType, string message, Exception inner) : base(providerType, message, inner)
        {
        }

        public static MessageProviderEmptyMessageException Create(string providerType)
        {
            return new MessageProviderEmptyMessageException(providerType, "Mensagem em branco", null);
        }
    }
}
