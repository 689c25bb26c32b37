/*
 * Checks an incoming webhook message for missing required fields and records each gap as a path on
 * the validation context, not by throwing at the first one. The instance Validate inspects the
 * direction and, when a message is present, its ID, sender, recipient, channel and contents. The
 * static Validate wraps a target in a new context and runs this check. Timestamp, Type,
 * SubscriptionId and Referral are not checked.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.Validators
{
    internal class ZenviaWebHookMessageServiceModelValidator : 
        IValidator<ZenAPIWebHookMessageServiceModel>
    {
        public void Validate(ValidationContext<ZenAPIWebHookMessageServiceModel> context)
        {
            LocationPathNavigator locationPathNavigator = new LocationPathNavigator();

            // Uses IsNullOrEmpty, so an empty direction counts as missing but a whitespace-only
            // one passes. The same holds for the string checks below.
            if (String.IsNullOrEmpty(context.Target.Direction))
            {
                context.AddMissingPath(locationPathNavigator.Forward("direction"));
            }

            // When the message is null, only "message" is recorded and the nested checks are
            // skipped, which also avoids dereferencing null.
            if (context.Target.Message == null)
            {
                context.AddMissingPath(locationPathNavigator
                    .Forward("message"));
            }
            else
            {
                // All four string checks run independently. A message with ID and sender but no
                // recipient or channel records both "message.to" and "message.channel".
                if (string.IsNullOrEmpty(context.Target.Message.Id))
                {
                    context.AddMissingPath(locationPathNavigator
                        .Forward("message.id"));
                }

                if (string.IsNullOrEmpty(context.Target.Message.From))
                {
                    context.AddMissingPath(locationPathNavigator
                        .Forward("message.from"));
                }

                if (string.IsNullOrEmpty(context.Target.Message.To))
                {
                    context.AddMissingPath(locationPathNavigator
                        .Forward("message.to"));
                }

                if (string.IsNullOrEmpty(context.Target.Message.Channel))
                {
                    context.AddMissingPath(locationPathNavigator
                        .Forward("message.channel"));
                }

                // A null list and an empty list are treated alike: the null-conditional yields
                // null, ?? turns it into 0, and "message.contents" is recorded.
                if ((context.Target.Message.Contents?.Count ?? 0) == 0)
                {
                    context.AddMissingPath(locationPathNavigator
                        .Forward("message.contents"));
                }
            }
        }

        /// <summary>
        /// Builds a fresh context around the target and runs a new validator on it. It returns
        /// nothing, so the outcome rests with the context created here.
        /// </summary>
        public static void Validate(ZenAPIWebHookMessageServiceModel target)
        {
            ValidationContext<ZenAPIWebHookMessageServiceModel> context =
                ValidationContext.Create(target, true);

            ZenviaWebHookMessageServiceModelValidator validator =
                new ZenviaWebHookMessageServiceModelValidator();

            validator.Validate(context);
        }
    }
}
