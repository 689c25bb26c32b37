/*
 * Turns Zenvia outbox settings into an outbox prototype. It validates the required fields, derives
 * an id by hashing them, builds a readable description and serializes the settings for storage.
 * Identical settings always yield the same id, which lets a repeated definition be recognised as
 * the same outbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    /// <summary>
    /// Implementa a logica de validação das definições da Outbox da Zenvia.
    /// 
    /// A Ideia neste objeto é encapsular a criação da `MessageInboxOutboxPrototype` 
    /// onde será processado a muitas regras de negócio, para garantir que não estamos
    /// criando uma outbox duplicada quando a mesma já foi definida por exemplo
    /// </summary>
    internal class ZenviaOutboxPrototypeFactory
    {
        private readonly IHashProvider hasher;
        private readonly IJsonSerializer serializer;
        private readonly ZenviaProviderLocalization localization;

        public ZenviaOutboxPrototypeFactory(IHashProvider hasher, IJsonSerializer serializer, ZenviaProviderLocalization localization)
        {
            this.hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.localization = localization;
        }

        public MessageInboxOutboxPrototype Create(ZenviaProviderSettings settings)
        {
            ValidateSettings(settings);

            var id = GenerateId(settings);
            // For channel 'SMS' and sender 'MyShop' the description is 'Zenvia/SMS: MyShop'.
            var description = $"Zenvia/{settings.Channel}: {settings.Sender}";
            var serializedSettings = serializer.Serialize(settings);

            return new MessageInboxOutboxPrototype(id, description, serializedSettings);
        }

        private void ValidateSettings(ZenviaProviderSettings settings)
        {
            Guard.Argument(settings, nameof(settings)).Against.Null();

            // These checks use IsNullOrEmpty, so a whitespace-only value passes here, while
            // ZenviaProviderValidator uses IsNullOrWhiteSpace.
            if (String.IsNullOrEmpty(settings.Channel))
                throw new ZenviaProviderException(localization.ChannelMustBeSpecified());

            if (String.IsNullOrEmpty(settings.ApiToken))
                throw new ZenviaProviderException(localization.APITokenMustBeSpecified());

            if (String.IsNullOrEmpty(settings.Sender))
                throw new ZenviaProviderException(localization.SenderMustBeSpecified());
        }

        private MessageOutboxId GenerateId(ZenviaProviderSettings settings)
        {
            if (settings is null)
                throw new ArgumentNullException(nameof(settings));

            // The API token is part of the hash, so the same channel and sender under a different
            // token produce a different outbox id. The joined text is hashed with SHA-1 over its
            // UTF-8 bytes.
            var parts = new List<string> { ZenviaProviderConstants.ProviderName, settings.ApiToken, settings.Channel, settings.Sender };
            var id = string.Join("\t", parts);
            id = hasher.SHA1(Encoding.UTF8.GetBytes(id));
            return new MessageOutboxId(id);
        }
    }
}
