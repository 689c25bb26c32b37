/*
 * Wires the module's container and prepares its database. The module's own registrations go in
 * first, then the framework's PostgreSQL-backed implementations, which all share one data source,
 * then platform services read from settings. ApplySchema needs the built provider, because it
 * resolves that same data source. Connections that bots name by id go through
 * ConnectionContextProvider instead. It keeps one data source per connection string for the whole
 * process and disposes the contexts it handed out when its scope ends.
 */
using System.Collections.Concurrent;
using System.Data.Common;
using Backend.Stubs;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.BuildingBlocks.Infrastructure;
using RENLEREN.Core.Objects;
using RENLEREN.Core.Objects.MessageBots.Application.Contracts;
using RENLEREN.Core.Objects.MessageBots.Infrastructure;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Configuration.Objects.MessageBots;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Blobs;
using RENLEREN.Core.Objects.Shared.Caching;
using RENLEREN.Core.Objects.Shared.Data;
using RENLEREN.Core.Objects.Shared.Html;
using RENLEREN.Core.Objects.Shared.Logging;
using RENLEREN.Core.Objects.Shared.Pipelining;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Core.Objects.Shared.Sql.Parsers;
using RENLEREN.Core.Objects.Shared.Validations;

namespace Backend
{
    /// <summary>
    /// The container of the program: the module's registrations, the framework's implementations
    /// over PostgreSQL, and the stand-ins of the platform.
    /// </summary>
    public static class BackendServices
    {
        public static void Configure(IServiceCollection services, IConfiguration settings)
        {
            // Times are kept as local times, the way the module reads and writes them.
            AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

            // Goes first. For any service type that is registered again below, the container
            // resolves the later registration.
            MessageBotServices.Configure(services);

            // Created once and captured by the registrations that follow. The singleton, the unit
            // of work and the connection contexts therefore all draw connections from this same
            // pool, which is configured by ConnectionStrings:MessageBots.
            var dataSource = NpgsqlDataSource.Create(settings.GetConnectionString("MessageBots"));
            services.AddSingleton<DbDataSource>(dataSource);
            // Scoped, so each command scope (and each background run) gets its own unit of work
            // over the shared data source.
            services.AddScoped<IObjectsUnitOfWork>(sp => new ObjectsUnitOfWork(sp, dataSource));
            services.AddScoped<IConnectionContext>(sp => new DbConnectionContext(dataSource));
            // The dispatcher reads the EventProfiler subclasses of the domain and infrastructure
            // assemblies. Each event then gets a fresh handler built from this scope's provider.
            services.AddScoped<IEventDispatcher>(sp => new EventDispatcher(sp, typeof(MessageBot).Assembly, typeof(MessageBotModule).Assembly));
            // The module holds the root provider and opens a new scope per command, so it can
            // safely be a singleton.
            services.AddSingleton<IMessageBotModule>(sp => new MessageBotModule(sp));

            // Built once, so UserName is fixed at startup.
            services.AddSingleton<IExecutionContextAccessor>(new ExecutionContextAccessor(settings));
            services.AddTransient<IJsonSerializer, JsonSerializer>();
            services.AddSingleton<IHashProvider, HashProvider>();
            services.AddSingleton<ICacheProvider, MemoryCacheProvider>();
            services.AddSingleton<IHtmlToTextConverter, HtmlToTextConverter>();
            // Scoped, so blobs are read and written over the same connection context as the rest
            // of the scope.
            services.AddScoped<IBlobManager>(sp => new BlobManager(sp.GetRequiredService<IConnectionContext>(), sp.GetRequiredService<IHashProvider>()));
            services.AddSingleton<IBlobUrlGenerator>(new BlobUrlGenerator(settings["MessageBots:BlobDownloadBaseUrl"]));
            // Open generic registration: any ILogger<T> resolves to one TextLogger<T> per T.
            services.AddSingleton(typeof(RENLEREN.Core.Objects.Shared.Logging.ILogger<>), typeof(TextLogger<>));
            // Transient, so every resolution gets a new factory with its own ScopedLogger and
            // reads the user name from settings again.
            services.AddTransient<IPipelineContextFactory>(sp => new PipelineContextFactory(settings["MessageBots:UserName"], new ScopedLogger()));
            services.AddSingleton<ISqlParserBuilderFactory, SqlParserBuilderFactory>();
            services.AddSingleton<IDbDataManagerFactory, DbDataManagerFactory>();
            // Scoped, so the container disposes the provider, and with it every context it
            // returned, when the scope ends.
            services.AddScoped<IDbConnectionContextProvider>(sp => new ConnectionContextProvider(settings));
            // A relative ObjectsFolder such as "objects" resolves against the binaries' folder,
            // not the working directory. An absolute one is kept as is.
            services.AddTransient<IObjectStore<MessageBot>>(sp => new FileObjectStore<MessageBot>(
                Path.GetFullPath(settings["MessageBots:ObjectsFolder"], AppContext.BaseDirectory),
                sp.GetRequiredService<IJsonSerializer<MessageBot>>(), sp.GetRequiredService<IValidator<MessageBot>>()));

            services.AddSingleton<IMessageBotLicenseValidator, LicenseValidator>();
            services.AddSingleton<IMessageBotFileProvider, FileProvider>();
        }

        /// <summary>
        /// Creates the module's schemas and tables where they are missing.
        /// </summary>
        public static void ApplySchema(IServiceProvider services)
        {
            // The whole script is sent as one command text, so every statement in it runs in a
            // single round trip. ReadAllText throws if schema.sql is not next to the binaries.
            using var command = services.GetRequiredService<DbDataSource>().CreateCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// The session of the program, from the settings.
        /// </summary>
        private class ExecutionContextAccessor : IExecutionContextAccessor
        {
            /// <summary>
            /// Kept so DiagnosticsEnabled can read the setting at each access.
            /// </summary>
            private readonly IConfiguration settings;

            public ExecutionContextAccessor(IConfiguration settings)
            {
                this.settings = settings;
                // Read once, unlike the diagnostics flag.
                UserName = settings["MessageBots:UserName"];
            }

            public bool IsAvailable => true;
            // Read at each use, so that turning the setting on or off takes effect without a restart.
            public bool DiagnosticsEnabled => settings.GetValue<bool>("MessageBots:Diagnostics");
            /// <summary>
            /// Every command in one run shares the process id as its session, and separate runs get
            /// different ones.
            /// </summary>
            public long SessionId { get; } = Environment.ProcessId;
            public string UserName { get; }
        }

        /// <summary>
        /// The connections that bots' data sources name, by id, from "Connections:&lt;id&gt;".
        /// </summary>
        private class ConnectionContextProvider : IDbConnectionContextProvider, IDisposable
        {
            /// <summary>
            /// Static, so one data source per distinct connection string is shared by every
            /// provider instance across all scopes of the process.
            /// </summary>
            private static readonly ConcurrentDictionary<string, NpgsqlDataSource> dataSources = new ConcurrentDictionary<string, NpgsqlDataSource>();
            /// <summary>
            /// Every context returned by Get, kept so Dispose can release them together.
            /// </summary>
            private readonly List<DbConnectionContext> contexts = new List<DbConnectionContext>();
            private readonly IConfiguration settings;

            public ConnectionContextProvider(IConfiguration settings) => this.settings = settings;

            public IConnectionContext Get(string connectionId)
            {
                // Reads Connections:<id>: an id of "crm" reads Connections:crm. When the key is
                // absent, this throws before anything is created.
                var connectionString = settings[$"Connections:{connectionId}"] ?? throw new InvalidOperationException($"Connection not configured: {connectionId}");
                // Keyed by the connection string, not the id, so two ids with the same string
                // share one data source. Each call still makes a new context.
                var context = new DbConnectionContext(dataSources.GetOrAdd(connectionString, NpgsqlDataSource.Create));
                contexts.Add(context);
                return context;
            }

            /// <summary>
            /// Disposes every context this provider handed out, but leaves the shared data sources
            /// open.
            /// </summary>
            public void Dispose() => contexts.ForEach(c => c.Dispose());
        }
    }
}
