/*
 * These tests check the services the hosting platform resolves for the MessageBot object type: the
 * validator, the dependence finder, the bot serializer, the registered descriptor and the outbox
 * dispatcher pipeline step. Most tests start from BotJson, an email-provider bot with one
 * parameter, a SQL data source and one message linked to a report file. The outbox test instead
 * stores an Email outbox through the fixture and builds a pipeline in its own scope. Every service
 * comes from the shared fixture's container.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.Infrastructure.Configuration.Shared;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Pipelining;
using RENLEREN.Core.Objects.Shared.Pipelining.Features;
using RENLEREN.Core.Objects.Shared.Serialization;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Extensions.Objects;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Platform
{
    /// <summary>
    /// The calls the hosting platform makes into the module, resolved from the Backend container.
    /// </summary>
    [Collection("module")]
    public class PlatformCallsTests
    {
        // One error (a message without text) and one info (a parameter without description).
        private const string BotJson = @"{
  ""displayName"": ""Greetings"",
  ""parameters"": [ { ""name"": ""City"", ""dataType"": ""String"" } ],
  ""dataSource"": { ""name"": ""People"", ""db"": { ""connectionId"": ""messagebots"", ""connectionName"": ""Module database"", ""sql"": { ""text"": ""SELECT 1"" } } },
  ""provider"": { ""email"": {
    ""outgoing"": { ""protocol"": ""SMTP"", ""server"": ""127.0.0.1"", ""port"": ""2525"" },
    ""logon"": { ""user"": ""bot@example.org"", ""pwd"": ""secret"" },
    ""from"": { ""address"": ""bot@example.org"" },
    ""to"": ""ann@example.org"", ""subject"": ""Hello"" } },
  ""messages"": [ { ""name"": ""Greeting"", ""description"": ""Hello"", ""contentType"": ""Text"",
    ""files"": [ { ""type"": ""RENLEREN.ConsultaGrid"", ""upgradeCode"": ""{0A0B0C0D-0000-0000-0000-000000000001}"", ""name"": ""Report"" } ] } ]
}";

        private readonly ModuleFixture fixture;

        public PlatformCallsTests(ModuleFixture fixture) => this.fixture = fixture;

        /// <summary>
        /// The bot is deserialized anew on each call, so no test sees changes another test made to
        /// its copy.
        /// </summary>
        private MessageBot ReadBot() => fixture.Services.GetRequiredService<IJsonSerializer<MessageBot>>().Deserialize(BotJson);

        [Fact]
        public void The_validator_reports_errors_and_infos_with_their_paths()
        {
            var context = ValidationContext.Create(ReadBot(), false);

            fixture.Services.GetRequiredService<IValidator<MessageBot>>().Validate(context);

            // Exactly one error is allowed: the message has a description but no text, and its
            // path names the property by index.
            var error = Assert.Single(context.Results, r => r.Severity == ValidationSeverity.Error);
            Assert.Equal("MessageBot.Messages[0].Text", error.Path);
            // Contains is used rather than Single because the parameter's missing description is
            // only required to be among the info results, not the only one.
            Assert.Contains(context.Results, r => r.Severity == ValidationSeverity.Info && r.Path == "MessageBot.Parameters[0].Description");

            // A Zenvia bot without messages is reported as such.
            var empty = ValidationContext.Create(fixture.Services.GetRequiredService<IJsonSerializer<MessageBot>>().Deserialize(@"{ ""displayName"": ""Empty"",
  ""provider"": { ""zenvia"": { ""channel"": ""SMS"", ""apiToken"": ""t"", ""sender"": ""shop"", ""recipient"": ""5511999990001"" } } }"), false);
            fixture.Services.GetRequiredService<IValidator<MessageBot>>().Validate(empty);
            // With no messages at all, the single error sits on the Messages collection itself
            // rather than on any item.
            Assert.Equal("MessageBot.Messages", Assert.Single(empty.Results, r => r.Severity == ValidationSeverity.Error).Path);
        }

        [Fact]
        public void The_dependence_finder_lists_the_connection_and_the_linked_objects()
        {
            var dependences = fixture.Services.GetRequiredService<IObjectDependenceFinder<MessageBot>>().FindAll(ReadBot()).ToList();

            // The order is part of the check: the data source connection comes first, then the
            // object linked from the message files.
            Assert.Equal(new[] { "RENLEREN.Connection", "RENLEREN.ConsultaGrid" }, dependences.Select(d => d.ObjectType));
            // The connection's upgrade code is its connectionId from the data source, here
            // "messagebots".
            Assert.Equal("messagebots", dependences[0].UpgradeCode);
        }

        [Fact]
        public void A_bot_definition_is_written_back_with_its_provider_under_its_type_name()
        {
            var serializer = fixture.Services.GetRequiredService<IJsonSerializer<MessageBot>>();
            var bot = ReadBot();

            var json = serializer.Serialize(bot);

            // Spaces are stripped so the check depends only on the provider being nested under an
            // "email" key, not on the serializer's formatting.
            Assert.Contains("\"email\":{", json.Replace(" ", ""));
            // Serializing the read-back JSON must give the same text, so writing a bot is stable
            // across a second round trip.
            Assert.Equal(json, serializer.Serialize(serializer.Deserialize(json)));
        }

        [Fact]
        public void The_object_type_is_registered_with_its_descriptor()
        {
            // The descriptor is read from a static registry by type name, without the container.
            var descriptor = ObjectConfiguratorManager.GetDescriptor(MessageBotConstants.TypeName);

            Assert.Equal("MSB", descriptor.TypeInitials);
            Assert.Equal(typeof(MessageBot), descriptor.ObjectType);
        }

        [Fact]
        public async Task The_outbox_dispatcher_step_takes_its_outbox_as_argument()
        {
            // Only this outbox is stored; the second case below uses a 40-character id made of 'e'
            // that no call here stores.
            var known = fixture.AddOutbox("Email", "{\"protocol\":\"SMTP\",\"server\":\"127.0.0.1\",\"port\":2525,\"user\":\"bot@example.org\",\"pwd\":\"secret\"}");

            // Each tuple pairs an outbox id with whether the pipeline must fail: the stored outbox
            // must run, and the unknown one must throw InvalidOperationException.
            foreach (var (outboxId, fails) in new[] { (known, false), (new string('e', 40), true) })
            {
                using var scope = fixture.Services.CreateScope();
                var features = new FeatureCollection();
                // The pipeline context gets the scope's provider through this feature, so the
                // dispatcher step can resolve scoped services for this run.
                features.Set<IServiceProviderFeature>(new ServiceProviderFeature(scope.ServiceProvider));
                var context = scope.ServiceProvider.GetRequiredService<IPipelineContextFactory>().Create(features);

                var pipeline = new PipelineBuilder(scope.ServiceProvider).UseOutboxDispatcher(new MessageOutboxId(outboxId)).Build();

                // The task is kept before awaiting, so an unknown outbox is expected to fault the
                // returned task; an exception thrown by Invoke itself would escape ThrowsAsync.
                var run = pipeline.Invoke(context);
                if (fails)
                    await Assert.ThrowsAsync<InvalidOperationException>(() => run);
                else
                    await run;
            }
        }
    }
}
