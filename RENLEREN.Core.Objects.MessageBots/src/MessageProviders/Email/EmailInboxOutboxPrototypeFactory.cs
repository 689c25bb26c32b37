/*
 * Builds the stored prototype record for an outgoing email account. Create first validates the
 * settings, then derives a stable ID by hashing the connection fields, and then builds a display
 * name and a JSON copy of the settings. Validation has to run before ID generation because
 * GenerateId calls ToLower on Protocol, Server and User, and those calls would throw on null.
 * Every rejected setting raises an EmailProviderException that carries a localized message.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Utils;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    internal class EmailInboxOutboxPrototypeFactory
    {
        private readonly IHashProvider hasher;

        private readonly IJsonSerializer serializer;

        private readonly EmailProviderLocalization localization;

        public EmailInboxOutboxPrototypeFactory(
            IHashProvider hasher,
            IJsonSerializer serializer,
            EmailProviderLocalization localization)
        {
            // Each dependency is checked for null up front, so a missing one fails here with
            // ArgumentNullException and not later inside Create.
            this.hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.localization = localization ?? throw new ArgumentNullException(nameof(localization));
        }

        public MessageInboxOutboxPrototype Create(EmailOutgoingSettings settings)
        {
            ValidateSettings(settings);

            MessageOutboxId id = GenerateId(settings);

            // The name uses User and Protocol exactly as entered, so "Bot" with "SMTP" gives
            // "<ProviderName>: Bot (SMTP)", while the ID below lowercases both.
            string name = $"{EmailProviderConstants.ProviderName}: {settings.User} ({settings.Protocol})";

            string configuration = serializer.Serialize(settings);

            return new MessageInboxOutboxPrototype(id, name, configuration);
        }

        private void ValidateSettings(EmailOutgoingSettings settings)
        {
            Guard.Argument(settings, nameof(settings)).Against.Null();

            // Presence is checked before MatchIgnoreCase, so a null or blank protocol is reported
            // as missing and is never passed to the match.
            if (string.IsNullOrWhiteSpace(settings.Protocol))
            {
                throw new EmailProviderException(
                    localization.OutgoingProtocolMustBeSpecified(),
                    default);
            }

            if (!settings.Protocol.MatchIgnoreCase("smtp"))
            {
                throw new EmailProviderException(
                    localization.InvalidOutgoingProtocol(
                        settings.Protocol),
                    default);
            }

            if (string.IsNullOrWhiteSpace(settings.Server))
            {
                throw new EmailProviderException(
                    localization.OutgoingServerMustBeSpecified(),
                    default);
            }

            // Zero and negative ports are both rejected. Any positive value is accepted, with no
            // upper bound.
            if (settings.Port <= 0)
            {
                throw new EmailProviderException(
                    localization.OutgoingPortMustBeSpecified(),
                    default);
            }

            if (string.IsNullOrWhiteSpace(settings.User))
            {
                throw new EmailProviderException(
                    localization.LogonUserMustBeSpecified(),
                    default);
            }

            if (string.IsNullOrWhiteSpace(settings.Pwd))
            {
                throw new EmailProviderException(
                    localization.LogonPasswordMustBeSpecified(),
                    default);
            }
        }

        private MessageOutboxId GenerateId(EmailOutgoingSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // Protocol, server and user are lowercased, so settings that differ only in their case
            // get the same ID. The password is left as is, so changing it gives a new ID.
            List<string> parts = new List<string>
            {
                EmailProviderConstants.ProviderName,
                settings.Protocol.ToLower(),
                settings.Server.ToLower(),
                settings.Port.ToString(),
                settings.SSL.ToString(),
                settings.User.ToLower(),
                settings.Pwd,
            };

            // The tab separator keeps neighbouring fields from running together, as long as no
            // field itself contains a tab. For example, Protocol "SMTP", Port 587 and User "Bot"
            // join as "<ProviderName>\tsmtp\t<server>\t587\t<ssl>\tbot\t<pwd>".
            string outboxIdFragment = string.Join("\t", parts);

            outboxIdFragment = hasher.SHA1(System.Text.Encoding.UTF8.GetBytes(outboxIdFragment));

            return new MessageOutboxId(outboxIdFragment);
        }
    }
}
