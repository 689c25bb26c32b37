/*
 * Checks an e-mail provider configuration and records every problem in the validation context
 * instead of stopping at the first. Each finding is an error, warning or info note. Each is tied
 * to a location built by forwarding the given path with the field name, such as "Outgoing.Port".
 * Values recognized as placeholders skip the format checks, while empty values still count as
 * missing.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared.PlaceHolders;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailProviderValidator : IMessageProviderValidator
    {
        private readonly EmailProviderLocalization localization;

        public EmailProviderValidator(EmailProviderLocalization localization)
        {
            // A null localization fails at construction with an ArgumentNullException.
            this.localization = localization ?? throw new ArgumentNullException(nameof(localization));
        }

        /// <summary>
        /// The cast throws an InvalidCastException if the provider is not an EmailProvider.
        /// </summary>
        void IMessageProviderValidator.Validate(ValidationContext<MessageBot> context, IMessageProvider messageProvider, string path)
        {
            this.Validate(context, (EmailProvider) messageProvider, path);
        }

        public void Validate(ValidationContext<MessageBot> context, EmailProvider email, string path)
        {
            Guard.Argument(context, nameof(context)).Against.Null();
            Guard.Argument(email, nameof(email)).Against.Null();

            // The navigator builds each finding's location from the given path.
            var navigator = new LocationPathNavigator(path);

            // Null-conditional access turns a missing From, Outgoing or Logon section into errors
            // for each required field instead of an exception.
            if (string.IsNullOrEmpty(email.From?.Address))
                context.State.AddError(localization.SenderAddressMustBeSpecified(), navigator.Forward("From.Address"));

            if (string.IsNullOrEmpty(email.To))
                context.State.AddError(localization.RecipientMustBeSpecified(), navigator.Forward("To"));

            if (string.IsNullOrEmpty(email.Outgoing?.Protocol))
                context.State.AddError(localization.OutgoingProtocolMustBeSpecified(), navigator.Forward("Outgoing.Protocol"));
            else if (!PlaceHolder.Is(email.Outgoing.Protocol))
            {
                // The protocol is compared ignoring case, so "smtp" passes; anything else is
                // reported with SMTP as the expected value.
                if (!"SMTP".Equals(email.Outgoing.Protocol, StringComparison.OrdinalIgnoreCase))
                    context.State.AddError(localization.InvalidOutgoingProtocol(email.Outgoing.Protocol, "SMTP"), navigator.Forward("Outgoing.Protocol"));
            }

            if (string.IsNullOrEmpty(email.Outgoing?.Server))
                context.State.AddError(localization.OutgoingServerMustBeSpecified(), navigator.Forward("Outgoing.Server"));

            if (string.IsNullOrEmpty(email.Outgoing?.Port))
                context.State.AddError(localization.OutgoingPortMustBeSpecified(), navigator.Forward("Outgoing.Port"));
            else if (!PlaceHolder.Is(email.Outgoing.Port))
            {
                // Only digits pass: "587" is accepted, while "587 " or "smtp" is reported; no
                // range is checked, so "99999" passes too.
                if (!Regex.IsMatch(email.Outgoing.Port, @"^\d+$"))
                    context.State.AddError(localization.InvalidPortFormat(email.Outgoing.Port), navigator.Forward("Outgoing.Port"));
            }

            // bool.TryParse accepts "true" or "False" in any case, with surrounding spaces, but
            // rejects "1" or "yes".
            if (!string.IsNullOrEmpty(email.Outgoing?.EnableSsl) && !PlaceHolder.Is(email.Outgoing.EnableSsl))
                if (!bool.TryParse(email.Outgoing.EnableSsl, out _))
                    context.State.AddError(localization.InvalidBooleanFormat(email.Outgoing?.EnableSsl), navigator.Forward("Outgoing.EnableSsl"));

            if (!string.IsNullOrEmpty(email.Outgoing?.SslProtocols) && !PlaceHolder.Is(email.Outgoing.SslProtocols))
            {
                // Entries are trimmed, upper-cased and de-duplicated before checking; e.g. "tls
                // 1.2, TLS 1.2, TLS 1.3" checks "TLS 1.2" once and reports "TLS 1.3".
                foreach (var sslProtocol in email.Outgoing.SslProtocols.Split(',').Select(s => s.Trim().ToUpper()).Distinct().ToArray())
                    if (!IsValidSslProtocol(sslProtocol))
                        context.State.AddError(localization.UnknownSslProtocol(sslProtocol), navigator.Forward("Outgoing.SslProtocols"));
            }

            // && binds tighter than ||, so incoming settings are skipped with an info note when
            // they are absent or when port, server and protocol are all blank. Because
            // EmailIncoming defaults its protocol to "IMAP", a fresh instance is not blank and
            // gets server and port errors.
            if (email.Incoming is null || string.IsNullOrWhiteSpace(email.Incoming.Port) && string.IsNullOrWhiteSpace(email.Incoming.Server) && string.IsNullOrWhiteSpace(email.Incoming.Protocol))
                context.State.AddInfo(localization.IncomingSettingsNotSpecified(), navigator.Forward("Incoming"));
            else
            {
                if (string.IsNullOrEmpty(email.Incoming?.Protocol))
                    context.State.AddError(localization.IncomingProtocolMustBeSpecified(), navigator.Forward("Incoming.Protocol"));
                else if (!PlaceHolder.TryParseName(email.Incoming.Protocol, out _))
                {
                    if (!"IMAP".Equals(email.Incoming.Protocol, StringComparison.OrdinalIgnoreCase))
                        context.State.AddError(localization.InvalidIncomingProtocol(email.Incoming.Protocol, "IMAP"), navigator.Forward("Incoming.Protocol"));
                }

                if (string.IsNullOrEmpty(email.Incoming?.Server))
                    context.State.AddError(localization.IncomingServerMustBeSpecified(), navigator.Forward("Incoming.Server"));

                if (string.IsNullOrEmpty(email.Incoming?.Port))
                    context.State.AddError(localization.IncomingPortMustBeSpecified(), navigator.Forward("Incoming.Port"));
                else if (!PlaceHolder.Is(email.Incoming.Port))
                {
                    // Same digit-only rule as for the outgoing port.
                    if (!Regex.IsMatch(email.Incoming.Port, @"^\d+$"))
                        context.State.AddError(localization.InvalidPortFormat(email.Incoming.Port), navigator.Forward("Incoming.Port"));
                }

                if (!string.IsNullOrEmpty(email.Incoming?.EnableSsl) && !PlaceHolder.Is(email.Incoming.EnableSsl))
                    if (!bool.TryParse(email.Incoming.EnableSsl, out _))
                        context.State.AddError(localization.InvalidBooleanFormat(email.Incoming?.EnableSsl), navigator.Forward("Incoming.EnableSsl"));

                if (!string.IsNullOrEmpty(email.Incoming?.SslProtocols) && !PlaceHolder.Is(email.Incoming.SslProtocols))
                {
                    foreach (var sslProtocol in email.Incoming.SslProtocols.Split(',').Select(s => s.Trim().ToUpper()).Distinct().ToArray())
                        if (!IsValidSslProtocol(sslProtocol))
                            context.State.AddError(localization.UnknownSslProtocol(sslProtocol), navigator.Forward("Incoming.SslProtocols"));
                }
            }

            if (string.IsNullOrEmpty(email.Logon?.User))
                context.State.AddError(localization.LogonUserMustBeSpecified(), navigator.Forward("Logon.User"));

            if (string.IsNullOrEmpty(email.Logon?.Pwd))
                context.State.AddError(localization.LogonPasswordMustBeSpecified(), navigator.Forward("Logon.Pwd"));

            // A missing subject is only a warning, so it does not count as an error.
            if (string.IsNullOrEmpty(email.Subject))
                context.State.AddWarn(localization.SubjectNotSpecified(), navigator.Forward("Subject"));
        }

        /// <summary>
        /// Matches against five fixed protocol names, ignoring case; names must use the spaced
        /// form, so "TLS1.2" fails.
        /// </summary>
        private static bool IsValidSslProtocol(string sslProtocol)
        {
            return new[] { "SSL 2.0", "SSL 3.0", "TLS 1.0", "TLS 1.1", "TLS 1.2" }.Contains(sslProtocol, StringComparer.OrdinalIgnoreCase);
        }
    }
}
