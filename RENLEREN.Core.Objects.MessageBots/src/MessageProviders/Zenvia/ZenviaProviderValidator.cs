/*
 * Checks a bot's Zenvia provider settings and reports problems into the validation context instead
 * of throwing. Each missing or invalid field adds an error at that field's path. Next, the bot's
 * first message is checked against the channel: a WhatsApp bot whose first message is not a
 * template only gets a warning, while a template message on any other channel is an error.
 */
using System;
using System.Linq;
using RENLEREN.Extensions.Objects;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared.PlaceHolders;
using RENLEREN.Core.Objects.Shared.Validations;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    public class ZenviaProviderValidator : IMessageProviderValidator
    {
        private readonly ZenviaProviderLocalization localization;

        /// <summary>
        /// Matched case-insensitively, so 'sms' or 'WHATSAPP' are accepted.
        /// </summary>
        private readonly String[] validChannels = new[] { "SMS", "WhatsApp", "RCS", "Telegram" };

        public ZenviaProviderValidator(ZenviaProviderLocalization localization)
        {
            this.localization = localization ?? throw new ArgumentNullException(nameof(localization));
        }

        void IMessageProviderValidator.Validate(ValidationContext<MessageBot> context, IMessageProvider messageProvider, string path)
        {
            // The cast throws InvalidCastException if any other provider type is passed.
            Validate(context, (ZenviaProvider)messageProvider, path);
        }

        public void Validate(ValidationContext<MessageBot> context, ZenviaProvider zenAPI, string path)
        {
            Guard.Argument(context, nameof(context)).Against.Null();

            var childNavigator = new LocationPathNavigator(path);

            // The blank-channel and invalid-channel checks are separate branches, so the channel
            // produces at most one error.
            if (String.IsNullOrWhiteSpace(zenAPI.Channel))
                context.State.AddError(localization.ChannelMustBeSpecified(), childNavigator.Forward(nameof(ZenviaProvider.Channel)));
            // A placeholder is accepted as is, because the channel it names is only known when the
            // bot runs.
            else if (!PlaceHolder.Is(zenAPI.Channel) && !validChannels.Contains(zenAPI.Channel, StringComparer.OrdinalIgnoreCase))
                context.State.AddError(localization.InvalidChannel(zenAPI.Channel), childNavigator.Forward(nameof(ZenviaProvider.Channel)));

            if (String.IsNullOrWhiteSpace(zenAPI.APIToken))
                context.State.AddError(localization.APITokenMustBeSpecified(), childNavigator.Forward(nameof(ZenviaProvider.APIToken)));

            if (String.IsNullOrWhiteSpace(zenAPI.Sender))
                context.State.AddError(localization.SenderMustBeSpecified(), childNavigator.Forward(nameof(ZenviaProvider.Sender)));

            if (String.IsNullOrWhiteSpace(zenAPI.Recipient))
                context.State.AddError(localization.RecipientMustBeSpecified(), childNavigator.Forward(nameof(ZenviaProvider.Recipient)));

            // The content-type check runs only when a channel is given, and only against the bot's
            // first message.
            if (!String.IsNullOrWhiteSpace(zenAPI.Channel))
            {
                var message = context.Target.GetFirstMessage();
                if (message != null)
                {
                    // Moves two levels up from the provider path and into the first entry of
                    // 'Messages', so the finding is attached to that message's ContentType.
                    var messageNavigator = childNavigator.Parent().Parent().Forward("Messages")[0];

                    if ("WhatsApp".Equals(zenAPI.Channel, StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.ContentType != MessageContentType.Template)
                        {
                            // This is a warning only, unlike the error below for template messages
                            // on other channels.
                            context.State.AddWarn(localization.WhatsAppChannelRequiresTemplateMessagesTypes(),
                                            messageNavigator.Forward(nameof(MessageBotMessage.ContentType)));
                        }
                    }
                    else if (message.ContentType == MessageContentType.Template)
                    {
                        // For channel 'SMS' and a Template message this reports that 'SMS' does
                        // not support 'Template' messages.
                        context.State.AddError(localization.MessageTypeNotSupportedByChannel(zenAPI.Channel, message.ContentType.ToString()),
                                        messageNavigator.Forward(nameof(MessageBotMessage.ContentType)));
                    }
                }
            }
        }
    }
}
