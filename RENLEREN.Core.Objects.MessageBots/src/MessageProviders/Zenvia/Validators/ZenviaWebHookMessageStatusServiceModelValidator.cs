/*
 * Checks an incoming webhook status event for required fields and records each missing one as a
 * path on the validation context. Channel, message ID and the status object are required. When the
 * status is present, its Code is required too. Timestamp, Type, SubscriptionId and ContactIndex
 * are not checked. The static Validate wraps a target in a new context and runs the instance
 * check.
 */
using System;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.Validators
{
    internal class ZenviaWebHookMessageStatusServiceModelValidator : 
        IValidator<ZenAPIWebHookMessageStatusServiceModel>
    {
        public void Validate(ValidationContext<ZenAPIWebHookMessageStatusServiceModel> context)
        {
            LocationPathNavigator locationPathNavigator = new LocationPathNavigator();

            if (String.IsNullOrEmpty(context.Target.Channel))
            {
                context.AddMissingPath(locationPathNavigator.Forward("channel"));
            }

            if (String.IsNullOrEmpty(context.Target.MessageId))
            {
                context.AddMissingPath(locationPathNavigator.Forward("messageId"));
            }

            // A null status records only "messageStatus". The Code check runs only when the status
            // exists, so it never dereferences null.
            if (context.Target.MessageStatus == null)
            {
                context.AddMissingPath(locationPathNavigator.Forward("messageStatus"));
            }
            else
            {
                // The path is built from the segments "messageStatus" then "Code", spelled as they
                // stand. An empty code counts as missing, but whitespace passes.
                if (String.IsNullOrEmpty(context.Target.MessageStatus.Code))
                {
                    context.AddMissingPath(locationPathNavigator
                        .Forward("messageStatus")
                        .Forward("Code"));
                }
            }
        }

        /// <summary>
        /// Creates a context for the target, then runs a fresh validator on it. The results stay
        /// with that context, since nothing is returned.
        /// </summary>
        public static void Validate(ZenAPIWebHookMessageStatusServiceModel target)
        {
            ValidationContext<ZenAPIWebHookMessageStatusServiceModel> context =
                ValidationContext.Create(target, true);

            ZenviaWebHookMessageStatusServiceModelValidator validator =
                new ZenviaWebHookMessageStatusServiceModelValidator();

            validator.Validate(context);
        }
    }
}
