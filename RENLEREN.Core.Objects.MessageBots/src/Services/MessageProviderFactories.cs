/*
 * Maps provider names to factory types and resolves a factory from the service provider when an
 * outbox, inbox or message needs one. Registration writes to static maps, so it is shared by every
 * instance and must happen before any lookup of that name. The receiver and threader classes use
 * the same lookup to get a provider-specific receiver or threader, and the threader keeps the
 * threaders it creates for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.MessageProviders;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Extensions.Objects;
using RENLEREN.Extensions.Objects.DependencyInjection;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    public sealed class MessageProviderFactories
    {
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Keys compare case-insensitively, so 'Email' and 'email' name the same provider in both
        /// maps.
        /// </summary>
        private static readonly IDictionary<string, Type> FactoryTypeMap = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);
        private static readonly IDictionary<string, Type> ProviderTypeMap = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

        public MessageProviderFactories(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        public static void RegisterProvider<TProvider, TFactory>(string providerName)
            where TProvider : IMessageProvider
            where TFactory : IMessageProviderFactory
        {
            Guard.Argument(providerName, nameof(providerName)).Against.NullOrWhiteSpace().KeywordViolation();

            // Only the factory map is checked, but both private maps are written only together
            // here, so a name is either in both or in neither.
            if (FactoryTypeMap.ContainsKey(providerName))
            {
                throw new InvalidOperationException($"Message provider '{providerName}' was already registered.");
            }

            FactoryTypeMap.Add(providerName, typeof(TFactory));
            ProviderTypeMap.Add(providerName, typeof(TProvider));
        }

        public IMessageProviderFactory GetFactory(string providerName)
        {
            Guard.Argument(providerName, nameof(providerName)).Against.NullOrWhiteSpace().KeywordViolation();

            if (FactoryTypeMap.TryGetValue(providerName, out var factoryType) == false)
            {
                throw new InvalidOperationException($"Message provider '{providerName}' was not registered.");
            }

            // The factory is resolved from the service provider on each call; the map only
            // supplies the type to ask for.
            return (IMessageProviderFactory)this.serviceProvider.GetRequiredService(factoryType);
        }

        public static Type GetProviderType(string providerName)
        {
            Guard.Argument(providerName, nameof(providerName)).Against.NullOrWhiteSpace().KeywordViolation();

            if (ProviderTypeMap.TryGetValue(providerName, out var providerType) == false)
            {
                throw new InvalidOperationException($"Message provider '{providerName}' was not registered.");
            }

            return providerType;
        }
    }

    public class MessageReceiver : IMessageReceiver
    {
        private readonly MessageProviderFactories factories;

        public MessageReceiver(MessageProviderFactories factories)
        {
            this.factories = factories;
        }

        public async Task ReceiveAsync(Models.MessageInboxes.MessageInbox inbox, CancellationToken cancellationToken)
        {
            Guard.Argument(inbox, nameof(inbox)).Against.Null();

            await factories.GetFactory(inbox.ProviderType).CreateReceiver().ReceiveAsync(inbox, cancellationToken);
        }
    }

    public class MessageThreader : IMessageThreader
    {
        private readonly MessageProviderFactories factories;
        /// <summary>
        /// Threaders are cached per provider type for the life of this instance. Unlike the factory
        /// maps, this dictionary and the GroupBy compare keys case-sensitively, so 'Email' and
        /// 'email' get separate threaders.
        /// </summary>
        private readonly IDictionary<string, IMessageProviderThreader> threaders = new Dictionary<string, IMessageProviderThreader>();

        public MessageThreader(MessageProviderFactories factories)
        {
            this.factories = factories;
        }

        public void Thread(IEnumerable<Message> messages, CancellationToken cancellationToken)
        {
            Guard.Argument(messages, nameof(messages)).Against.Null();

            foreach (var group in messages.GroupBy(m => m.ProviderType))
            {
                if (this.threaders.TryGetValue(group.Key, out var threader) == false)
                {
                    threader = this.factories.GetFactory(group.Key).CreateThreader();
                    this.threaders.Add(group.Key, threader);
                }

                // Cancellation is checked only after a whole group has been handed to its
                // threader; the method then returns without throwing, and the remaining groups are
                // skipped.
                threader.Thread(group, cancellationToken);

                if (cancellationToken.IsCancellationRequested)
                    return;
            }
        }
    }
}
