/*
 * Builds the stored prototype record for an incoming email account, in the same way as the outbox
 * factory, but it accepts IMAP or POP and returns a MessageInboxId. Create validates the settings,
 * hashes the lowercased connection fields together with the password into the ID, and pairs that
 * ID with a display name and the JSON-serialized settings. Validation comes first because
 * GenerateId dereferences Protocol, Server and User. Each failed check throws an
 * EmailProviderException with a localized message.
 */
using System;
using System.Collections.Generic;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Utils;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Serialization;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    internal class EmailInboxPrototypeFactory
    {
        private readonly IHashProvider hasher;

        private readonly IJsonSerializer serializer;

        private readonly EmailProviderLocalization localization;

        public EmailInboxPrototypeFactory(
            IHashProvider hasher,
            IJsonSerializer serializer,
            EmailProviderLocalization localization)
        {
            this.hasher = hasher ?? throw new ArgumentNullException(nameof(hasher));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.localization = localization ?? throw new ArgumentNullException(nameof(localization));
        }

        public MessageInboxOutboxPrototype Create(EmailIncomingSettings settings)
        {
            ValidateSettings(settings);

            MessageInboxId id = GenerateId(settings);

            // Built from the raw User and Protocol values. A user "Bot" with "IMAP" shows as
            // "<ProviderName>: Bot (IMAP)".
            string name = $"{EmailProviderConstants.ProviderName}: {settings.User} ({settings.Protocol})";

            string configuration = serializer.Serialize(settings);

            return new MessageInboxOutboxPrototype(id, name, configuration);
        }

        private void ValidateSettings(EmailIncomingSettings settings)
        {
            Guard.Argument(settings, nameof(settings)).Against.Null();

            // The blank-protocol check runs before the protocol match, so null never reaches
            // MatchIgnoreCase and the user gets the "must be specified" message, not "invalid".
            if (string.IsNullOrWhiteSpace(settings.Protocol))
            {
                throw new EmailProviderException(
                    localization.IncomingProtocolMustBeSpecified(),
                    default);
            }

            // The protocol has to match either "imap" or "pop" under MatchIgnoreCase. Any other
            // value is echoed back in the localized error.
            if (!settings.Protocol.MatchIgnoreCase("imap", "pop"))
            {
                throw new EmailProviderException(
                    localization.InvalidIncomingProtocol(
                        settings.Protocol),
                    default);
            }

            if (string.IsNullOrWhiteSpace(settings.Server))
            {
                throw new EmailProviderException(
                    localization.IncomingServerMustBeSpecified(),
                    default);
            }

            // Zero and negative ports fail here. There is no upper-bound check.
            if (settings.Port <= 0)
            {
                throw new EmailProviderException(
                    localization.IncomingPortMustBeSpecified(),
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

        private MessageInboxId GenerateId(EmailIncomingSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            // The field order and the lowercasing fix the ID. Reordering parts or changing the
            // case handling changes the ID of every existing inbox. Pwd keeps its case, so a
            // password change yields a new ID.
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

            // Tab-joined, then UTF-8 encoded and hashed. Identical lowercased fields always give
            // the same hash input.
            string inboxIdFragment = string.Join("\t", parts);

            inboxIdFragment = hasher.SHA1(System.Text.Encoding.UTF8.GetBytes(inboxIdFragment));

            return new MessageInboxId(inboxIdFragment);
        }
    }
}
