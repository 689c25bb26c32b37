/*
 * Builds the email provider's objects: bot execution handler, outbox dispatcher, provider
 * validator, inbox receiver, threader and text message factory. Services shared by all of them
 * (serializer, HTML-to-text converter, hash provider, both localizations) are injected once and
 * kept in fields. The unit of work, blob manager, attachment generator and client factories are
 * resolved from the service provider inside each Create method, at the moment the object is built.
 * ReleaseDispatcher is the counterpart of CreateDispatcher and disposes what it is given when that
 * object is disposable.
 */
using System;
using RENLEREN.Extensions.Objects.DependencyInjection;
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Html;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Core.Objects.Shared.WebHooks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailMessageProviderFactory : IMessageProviderFactory
    {
        /// <summary>
        /// Used only inside the Create methods, so per-object services are resolved on each call
        /// rather than once at construction.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        private readonly IJsonSerializer serializer;
        private readonly IHtmlToTextConverter htmlToTextConverter;
        private readonly IHashProvider hasher;
        private readonly MessageBotLocalization messageBotLocalization;
        private readonly EmailProviderLocalization emailLocalization;

        public EmailMessageProviderFactory(
            IServiceProvider serviceProvider,
            IJsonSerializer serializer,
            IHtmlToTextConverter htmlToTextConverter,
            IHashProvider hasher,
            MessageBotLocalization messageBotLocalization,
            EmailProviderLocalization emailLocalization)
        {
            this.serviceProvider = serviceProvider;
            this.serializer = serializer;
            this.htmlToTextConverter = htmlToTextConverter;
            this.hasher = hasher;
            this.messageBotLocalization = messageBotLocalization;
            this.emailLocalization = emailLocalization;
        }

        /// <summary>
        /// Identifies EmailProvider as the object model this factory handles.
        /// </summary>
        public Type ProviderObjectModelType => typeof(EmailProvider);

        public IMessageBotExecutionHandler CreateMessageBotExecutionHandler()
        {
            // The attachment generator is resolved per call, while the other arguments are the
            // instances captured in the constructor.
            return new EmailMessageBotExecutionHandler(
                serviceProvider.GetRequiredService<IMessageBotAttachmentGenerator>(),
                serializer,
                htmlToTextConverter,
                hasher,
                messageBotLocalization,
                emailLocalization
                );
        }

        public IMessageOutboxDispatcher CreateDispatcher()
        {
            return new EmailOutboxDispatcher(
                serviceProvider.GetRequiredService<IObjectsUnitOfWork>(),
                serviceProvider.GetRequiredService<IEmailOutgoingClientFactory>(),
                serializer
                );
        }

        /// <summary>
        /// Dispatchers that are not disposable are left untouched; disposable ones are disposed
        /// here, so the caller must not use a dispatcher after releasing it.
        /// </summary>
        public void ReleaseDispatcher(IMessageDispatcher dispatcher)
        {
            if (dispatcher is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        public IMessageProviderValidator CreateProviderValidator()
        {
            // The validator shares the injected email localization, so its error texts come from
            // that instance.
            return new EmailProviderValidator(emailLocalization);
        }

        public IMessageInboxReceiver CreateReceiver()
        {
            return new EmailInboxReceiver(
                serviceProvider.GetRequiredService<IObjectsUnitOfWork>(),
                serviceProvider.GetRequiredService<IBlobManager>(),
                serviceProvider.GetRequiredService<IEmailIncomingClientFactory>(),
                serializer
                );
        }

        public IMessageProviderThreader CreateThreader()
        {
            // The threader gets a unit of work resolved now together with the shared hasher, which
            // it uses to derive thread ids.
            return new EmailMessageThreader(
                serviceProvider.GetRequiredService<IObjectsUnitOfWork>(),
                hasher
                );
        }

        public IWebHookHandler CreateWebHookHandler(string webHookName)
        {
            throw new NotImplementedException();
        }

        public ITextMessageFactory CreateTextMessageFactory(bool deferredSend)
        {
            // The deferredSend flag is passed straight through to the message factory; nothing
            // else is configured here.
            return new EmailMessageFactory(serializer, deferredSend);
        }
    }
}
