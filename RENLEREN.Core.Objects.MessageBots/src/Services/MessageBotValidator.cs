/*
 * Checks a message bot definition and adds errors and informational notes to the validation state
 * instead of throwing. Each note is tied to a location path that starts at MessageBot and descends
 * through member names and list indexes. Validate walks the name, parameters, messages and
 * provider. Each message is checked for name, description, content, referenced files and external
 * files. The provider's own validator runs last, when its factory supplies one.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using RENLEREN.Core.Objects.MessageBots.Constants;
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    public class MessageBotValidator : IValidator<MessageBot>
    {
        private readonly MessageBotLocalization localization;
        private readonly MessageProviderFactories messageProviderFactories;

        public MessageBotValidator(MessageBotLocalization localization, MessageProviderFactories messageProviderFactories)
        {
            this.localization = localization ?? throw new ArgumentNullException(nameof(localization));
            this.messageProviderFactories = messageProviderFactories ?? throw new ArgumentNullException(nameof(messageProviderFactories));
        }

        public void Validate(ValidationContext<MessageBot> context)
        {
            Guard.Argument(context, nameof(context)).Against.Null();

            var pathFactory = new LocationPathNavigator(nameof(MessageBot));
            var target = context.Target;
            
            // IsNullOrEmpty is used here, so a name made only of spaces passes this check.
            if (string.IsNullOrEmpty(target.DisplayName))
            {
                context.State.AddError(localization.NameMustBeSpecified(), pathFactory.Forward(nameof(target.DisplayName)));
            }

            if (target.Parameters != null)
            {
                for (var i = 0; i < target.Parameters.Count; i++)
                {
                    ValidateParameter(context, target.Parameters[i], pathFactory.Forward(nameof(target.Parameters)), i);
                }
            }

            // A null or empty message list yields a single error; messages are inspected one by
            // one only when the list has items.
            if (target.Messages == null || target.Messages.Count == 0)
            {
                context.State.AddError(localization.AtLeastOneMessageMustBeSpecified(), pathFactory.Forward(nameof(target.Messages)));
            }
            else
            {
                for (var i = 0; i < target.Messages.Count; i++)
                {
                    ValidateMessage(context, target.Messages[i], pathFactory.Forward(nameof(target.Messages)), i);
                }
            }

            if (target.Provider != null)
            {
                // GetFactory throws for a blank or unregistered provider type, so such a type ends
                // validation with an exception instead of an added error; a null Provider skips
                // this check with no error.
                var factory = this.messageProviderFactories.GetFactory(target.Provider.Type);

                // A factory may return null here, leaving the provider unchecked; the provider's
                // path is extended by its type name.
                factory.CreateProviderValidator()?.Validate(context, target.Provider, pathFactory.Forward(nameof(target.Provider)).Forward(target.Provider.Type));
            }
        }

        /// <summary>
        /// A nameless parameter gets one error numbered from 1, so index 0 is reported as parameter
        /// 1, and its description is not checked; a missing description is only informational.
        /// </summary>
        private void ValidateParameter(ValidationContext<MessageBot> context, MessageBotParameter parameter, string path, int parameterIndex)
        {
            var pathFactory = new LocationPathNavigator(path)[parameterIndex];

            if (string.IsNullOrEmpty(parameter.Name))
            {
                context.State.AddError(localization.ParameterWithNoName(parameterIndex + 1), pathFactory.Forward(nameof(parameter.Name)));

                return;
            }

            if (string.IsNullOrEmpty(parameter.Description))
            {
                context.State.AddInfo(localization.ParameterWithNoDescription(parameter.Name), pathFactory.Forward(nameof(parameter.Description)));
            }
        }

        /// <summary>
        /// A nameless message is reported by its 1-based position and nothing else about it is
        /// checked, because the later errors quote the message name.
        /// </summary>
        private void ValidateMessage(ValidationContext<MessageBot> context, MessageBotMessage message, string path, int messageIndex)
        {
            var pathFactory = new LocationPathNavigator(path)[messageIndex];

            if (string.IsNullOrEmpty(message.Name))
            {
                context.State.AddError(localization.MessageWithNoName(messageIndex + 1), pathFactory.Forward(nameof(message.Name)));

                return;
            }

            if (string.IsNullOrEmpty(message.Description))
            {
                context.State.AddInfo(localization.MessageWithNoDescription(message.Name), pathFactory.Forward(nameof(message.Description)));
            }

            // Only Text, Location and Template content have required fields; any other content
            // type passes this switch without errors.
            switch (message.ContentType)
            {
                case MessageContentType.Text:
                    if (string.IsNullOrWhiteSpace(message.Text))
                    {
                        context.State.AddError(localization.MessageTextMustBeSpecified(message.Name), pathFactory.Forward(nameof(message.Text)));
                    }

                    break;

                case MessageContentType.Location:
                    var locationFactory = pathFactory.Forward(nameof(message.Location));

                    // A null Location fails both the latitude and the longitude check, so it
                    // yields two errors.
                    if (string.IsNullOrWhiteSpace(message.Location?.Latitude))
                    {
                        context.State.AddError(localization.MessageLatitudeMustBeSpecified(message.Name), locationFactory.Forward(nameof(message.Location.Latitude)));
                    }

                    if (string.IsNullOrWhiteSpace(message.Location?.Longitude))
                    {
                        context.State.AddError(localization.MessageLongitudeMustBeSpecified(message.Name), locationFactory.Forward(nameof(message.Location.Longitude)));
                    }
                    break;

                case MessageContentType.Template:
                    var templateFactory = pathFactory.Forward(nameof(message.Template));

                    if (string.IsNullOrWhiteSpace(message.Template?.Id))
                    {
                        context.State.AddError(localization.MessageTemplateIdMustBeSpecified(message.Name), templateFactory.Forward(nameof(message.Template.Id)));
                    }
                    
                    break;
            }

            if (message.Files != null)
            {
                for (var i = 0; i < message.Files.Count; i++)
                {
                    ValidateMessageFile(context, message.Files[i], pathFactory.Forward(nameof(message.Files)), i);
                }
            }

            // ExternalFiles is optional, but once present it must carry a non-blank Url.
            if (message.ExternalFiles != null && string.IsNullOrWhiteSpace(message.ExternalFiles.Url))
            {
                context.State.AddError(localization.ExternalFileUrlMustBeSpecified(), pathFactory.Forward(nameof(message.ExternalFiles)).Forward(nameof(message.ExternalFiles.Url)));
            }
        }

        /// <summary>
        /// Checks one file reference: its upgrade code must be non-blank, its type must be one of
        /// four known object types, and each parameter name must look like an identifier.
        /// </summary>
        private void ValidateMessageFile(ValidationContext<MessageBot> context, Shared.ObjectModels.ObjectReference file, string path, int objectRefIndex)
        {
            var pathFactory = new LocationPathNavigator(path)[objectRefIndex];

            if (string.IsNullOrWhiteSpace(file.UpgradeCode))
            {
                context.State.AddError(localization.ReferencedObjectUpgradeCodeForFilesMustBeSpecified(), 
                    pathFactory.Forward(nameof(file.UpgradeCode)));
            }

            if (string.IsNullOrWhiteSpace(file.Type))
            {
                context.State.AddError(localization.ReferencedObjectTypeForFilesMustBeSpecified(), 
                    pathFactory.Forward(nameof(file.Type)));
            }
            else if (new[] {KnownObjectTypes.Form, KnownObjectTypes.Grid, KnownObjectTypes.RPT, KnownObjectTypes.FileExtractor}.Contains(file.Type) == false)
            {
                context.State.AddError(localization.NotSupportedObjectType(file.Type), 
                    pathFactory.Forward(nameof(file.Type)));
            }

            if (file.Parameters != null)
            {
                var parametersPath = pathFactory.Forward(nameof(file.Parameters));
                
                foreach (var pair in file.Parameters)
                {
                    // Names must start with a letter or underscore and continue with letters,
                    // digits or underscores: _id2 and Total pass, but 2id and first-name fail.
                    // Every bad key is reported on the Parameters path, not on the key itself.
                    if (Regex.IsMatch(pair.Key, @"^[a-zA-Z_][0-9a-zA-Z_]*$") == false)
                    {
                        context.State.AddError(localization.InvalidParameterNameOnReferencedObjectParameterNameForFiles(pair.Key), parametersPath);
                    }
                }
            }
        }
    }
}
