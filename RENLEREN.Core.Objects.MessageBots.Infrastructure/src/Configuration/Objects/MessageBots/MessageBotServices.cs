/*
 * Wires the message bot feature into a dependency injection container. Configure registers
 * application services, providers, pipeline and background tasks, webhook handlers and command
 * handlers, then calls AddInfrastructure for diagnostics, HTTP, repository factories, outbound
 * clients and JSON serializers. Besides container registrations it writes to two static
 * registries, the object configurator manager and the provider-name table of
 * MessageProviderFactories, so those entries live outside any one container. Most services are
 * transient; the provider factories holder, dispatcher and receiver are per scope, and the
 * repository factories are singletons.
 */
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Application.BackgroundTasks;
using RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Configuration.Diagnostics;
using RENLEREN.Core.Objects.MessageBots.Contents;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.RepositoriesFactories;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.Serialization;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.Serialization;
using RENLEREN.Core.Objects.MessageBots.Localization;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.WebHooks;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Models.Schedules;
using RENLEREN.Core.Objects.MessageBots.Pipelining;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Infrastructure.Configuration.Shared;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Core.Objects.Shared.Web;
using Microsoft.Extensions.DependencyInjection;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Configuration.Objects.MessageBots
{
    public static class MessageBotServices
    {
        public static void Configure(IServiceCollection services)
        {
            services.AddTransient<ScheduleFactory>();

            // Scoped, so every service resolved within one scope shares one
            // MessageProviderFactories instance, while a new scope gets a fresh one.
            services.AddScoped<MessageProviderFactories>();

            services.AddTransient<IMessageBotExecutor, MessageBotExecutor>();

            services.AddTransient<IMessageBotAttachmentGenerator, MessageBotAttachmentGenerator>();

            // Dispatcher and receiver are scoped too, so services in the same scope get the same
            // instance.
            services.AddScoped<IMessageDispatcher, MessageDispatcher>();
            services.AddScoped<IMessageReceiver, MessageReceiver>();

            // This is a static call, not a container registration, and it does not use the service
            // collection passed in.
            ObjectConfiguratorManager.Register<MessageBotConfigurator>();

            // Providers
            services.AddTransient<EmailMessageProviderFactory>();
            services.AddTransient<ZenviaMessageProviderFactory>();

            services.AddTransient<IAttachmentBlobProvider, AttachmentBlobProvider>();

            services.AddTransient<IValidator<ObjectModels.MessageBot>, MessageBotValidator>();

            services.AddTransient<IObjectDependenceFinder<ObjectModels.MessageBot>, MessageBotDependenceFinder>();

            services.AddTransient<IMessageThreader, MessageThreader>();


            services.AddTransient<MessageBotLocalization>();
            services.AddTransient<EmailProviderLocalization>();
            services.AddTransient<ZenviaProviderLocalization>();

            // Maps each provider name constant to a provider type and its factory type in a static
            // table; the same factory types are registered as transient just above.
            MessageProviderFactories.RegisterProvider<EmailProvider, EmailMessageProviderFactory>(EmailProviderConstants.ProviderName);
            MessageProviderFactories.RegisterProvider<ZenviaProvider, ZenviaMessageProviderFactory>(ZenviaProviderConstants.ProviderName);

            //Pipelines
            services.AddTransient<MessageBotExecutePipelineTask>();
            services.AddTransient<OutboxDispatchAllPipelineTask>();
            services.AddTransient<InboxReceiveAllPipelineTask>();

            //Tasks
            services.AddTransient<ScheduleMonitorBackgroundTask>();
            services.AddTransient<MessageOutboxMonitorBackgroundTask>();
            services.AddTransient<MessageInboxMonitorBackgroundTask>();

            //WebHooks handlers
            services.AddTransient<ZenAPIMessageWebHookHandler>();
            services.AddTransient<ZenAPIMessageStatusWebHookHandler>();

            // Each command type is bound to one handler through its closed ICommandHandler
            // interface, which is the exact type CommandsExecutor builds at run time from the
            // command's class; a command with no registration here fails there with
            // GetRequiredService's exception.
            services.AddTransient<ICommandHandler<InboxReceiveCommand>, InboxReceiveCommandHandler>();
            services.AddTransient<ICommandHandler<MessageBotExecuteCommand>, MessageBotExecuteCommandHandler>();
            services.AddTransient<ICommandHandler<OutboxDispatchAllCommand>, OutboxDispatchAllCommandHandler>();
            services.AddTransient<ICommandHandler<OutboxDispatchCommand>, OutboxDispatchCommandHandler>();
            services.AddTransient<ICommandHandler<ThreadAllMessagesCommand>, ThreadAllMessagesCommandHandler>();
            services.AddTransient<ICommandHandler<WebHookHandleCommand>, WebHookHandleCommandHandler>();
            // The only handler here with a result type, so it is reached through the two-parameter
            // interface: a PostMessageCommand resolves ICommandHandler<PostMessageCommand,
            // PostMessageCommandResult> and yields a PostMessageCommandResult.
            services.AddTransient<ICommandHandler<PostMessageCommand, PostMessageCommandResult>, PostMessageCommandHandler>();
            
            AddInfrastructure(services);
        }

        /// <summary>
        /// Creating DiagnosticsModule at the start registers IExchangeLogger as a side effect of
        /// its constructor; the object itself is not kept.
        /// </summary>
        private static void AddInfrastructure(IServiceCollection services)
        {
            // Services
            new DiagnosticsModule(services);

            // Binds the project's own IHttpClientFactory from the Services namespace, not the
            // framework interface of the same name.
            services.AddTransient<IHttpClientFactory, HttpClientFactory>();
            services.AddTransient<IDownloader, FileDownloader>();

            // The generic constraint of AddSingleton requires RepositoryFactory to implement all
            // six interfaces. The container keeps one singleton per registration, so each
            // repository interface gets its own RepositoryFactory instance rather than one shared
            // instance.
            services.AddSingleton<IRepositoryFactory<IMessageRepository>, RepositoryFactory>();
            services.AddSingleton<IRepositoryFactory<IMessageThreadRepository>, RepositoryFactory>();
            services.AddSingleton<IRepositoryFactory<IScheduleRepository>, RepositoryFactory>();
            services.AddSingleton<IRepositoryFactory<IMessageInboxRepository>, RepositoryFactory>();
            services.AddSingleton<IRepositoryFactory<IMessageOutboxRepository>, RepositoryFactory>();
            services.AddSingleton<IRepositoryFactory<IMessageBotRequestRepository>, RepositoryFactory>();

            services.AddTransient<IEmailOutgoingClientFactory, EmailOutgoingClientFactory>();
            services.AddTransient<IEmailIncomingClientFactory, EmailIncomingClientFactory>();

            services.AddTransient<IZenAPIClientFactory, ZenAPIClientFactory>();
            services.AddTransient<IZenAPITemplateClientFactory, ZenAPITemplateClientFactory>();

            // Serializers
            services.AddTransient<IJsonSerializer<ObjectModels.MessageBot>, MessageBotSerializer>();
            services.AddTransient<IJsonSerializer<MessageContentMixed>, MessageContentMixedSerializer>();
            services.AddTransient<IJsonSerializer<EmailMessageSettings>, EmailProviderSettingsSerializer>();
            services.AddTransient<IJsonSerializer<ZenAPIWebHookMessageServiceModel>, ZenAPIWebHookMessageSerializer>();
        }
    }
}
