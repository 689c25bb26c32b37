/*
 * One container is built through BackendServices.Configure from appsettings.json plus environment
 * variables, with the MessageBots connection string redirected to the tests database. The schema
 * is applied and the module is resolved once. ModuleCollection makes xUnit share that single
 * instance across every class marked [Collection("module")], and Dispose releases the provider at
 * the end. The helpers open a new scope for each call, so every write or read gets its own unit of
 * work.
 */
using Backend;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects;
using RENLEREN.Core.Objects.MessageBots.Application.Contracts;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests
{
    /// <summary>
    /// The container and module built the way Backend builds them, against the test database.
    /// </summary>
    public sealed class ModuleFixture : IDisposable
    {
        public ModuleFixture()
        {
            Settings = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .AddEnvironmentVariables()
                .Build();
            // The tests keep to a database of their own.
            Settings["ConnectionStrings:MessageBots"] = Settings.GetConnectionString("MessageBots").Replace("Database=messagebots;", "Database=messagebots_tests;");

            var services = new ServiceCollection();
            // The schema can only be applied once the provider exists, and the module is resolved
            // after that, so it starts against a ready database.
            BackendServices.Configure(services, Settings);
            Services = services.BuildServiceProvider();
            BackendServices.ApplySchema(Services);
            Module = Services.GetRequiredService<IMessageBotModule>();
        }

        public IConfigurationRoot Settings { get; }
        public ServiceProvider Services { get; }
        public IMessageBotModule Module { get; }

        /// <summary>
        /// Stores a new outbox with a random id and returns the id.
        /// </summary>
        public string AddOutbox(string providerType, string settings)
        {
            // A 32-character hex GUID plus eight zeros gives a 40-character id for each call.
            var id = Guid.NewGuid().ToString("N") + "00000000";
            using var scope = Services.CreateScope();
            var unitOfWork = scope.ServiceProvider.GetRequiredService<IObjectsUnitOfWork>();
            unitOfWork.GetRepository<IMessageOutboxRepository>().Add(MessageOutbox.Create(new MessageOutboxId(id), "Test outbox", providerType, settings));
            // The add is only stored once Complete runs, before the scope and its unit of work are
            // disposed.
            unitOfWork.Complete();
            return id;
        }

        /// <summary>
        /// The callback runs inside a scope that is disposed on return, so it should return the
        /// values it needs rather than something still bound to the unit of work.
        /// </summary>
        public T Read<T>(Func<IObjectsUnitOfWork, T> read)
        {
            using var scope = Services.CreateScope();
            return read(scope.ServiceProvider.GetRequiredService<IObjectsUnitOfWork>());
        }

        public Message ReadMessage(MessageId id) => Read(u => u.GetRepository<IMessageRepository>().Get(id));

        public MessageOutbox ReadOutbox(string id) => Read(u => u.GetRepository<IMessageOutboxRepository>().Get(new MessageOutboxId(id)));

        public void Dispose() => Services.Dispose();
    }

    /// <summary>
    /// The name must match the [Collection("module")] attribute on the test classes for them to
    /// receive the shared fixture.
    /// </summary>
    [CollectionDefinition("module")]
    public class ModuleCollection : ICollectionFixture<ModuleFixture>
    {
    }
}
