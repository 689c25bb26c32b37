/*
 * Runs bots from start to end and checks what they stored. ExecuteBehindLicenceAsync builds, in a
 * new DI scope, a pipeline of error handler, events and the bot-execution step, with an executor
 * whose licence validator allows every bot. It then completes the scope's unit of work, and the
 * tests read the resulting messages back through fixture.Read. Where messages are read back, a new
 * GUID, a random phone number or a unique name ties them to this run.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Pipelining;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Caching;
using RENLEREN.Core.Objects.Shared.Pipelining;
using RENLEREN.Core.Objects.Shared.Pipelining.Features;
using RENLEREN.Extensions.Objects;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Bots
{
    /// <summary>
    /// Bot runs behind the licence check: the bots of tests/Bots, read by Backend's object store, run by Backend's
    /// pipeline and executor, with only the licence validator replaced by one that allows.
    /// </summary>
    [Collection("module")]
    public class MessageBotExecuteTests
    {
        private readonly ModuleFixture fixture;

        public MessageBotExecuteTests(ModuleFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task A_bot_with_a_parameter_and_two_data_source_rows_gives_one_email_a_row_with_the_values_in_place()
        {
            // A new domain each run makes both recipient addresses unique to this run.
            var domain = Guid.NewGuid().ToString("N") + ".example.org";

            await ExecuteBehindLicenceAsync("bot-test-greeting", new Dictionary<string, object> { ["Domain"] = domain });

            foreach (var name in new[] { "Ann", "Bob" })
            {
                // Each row's name, lower-cased, at the run's domain is its recipient, e.g.
                // ann@<domain> for the row Ann. The subject and body must carry that row's name
                // and the Domain parameter.
                var message = fixture.Read(u => u.GetRepository<IMessageRepository>().FindLatest(recipient: MessageAddressCollection.Parse($"{name.ToLowerInvariant()}@{domain}")));
                Assert.Equal($"Hello {name}", message.Subject);
                Assert.Equal($"Hello {name}, greetings from {domain}.", message.Body.Value);
                Assert.Equal("bot@example.org", message.Sender.Address);
                Assert.Equal(MessageStatus.WaitingSend, message.Status);
                Assert.NotNull(message.OutboxId);
                Assert.NotNull(message.RequestId);
            }
        }

        [Fact]
        public async Task A_bot_without_settings_sends_one_message_from_the_first_row()
        {
            var domain = Guid.NewGuid().ToString("N") + ".example.org";

            await ExecuteBehindLicenceAsync("bot-test-first-row", new Dictionary<string, object> { ["Domain"] = domain });

            // Both rows share the domain, so a message for ann and none for bob shows that only
            // the first row was used.
            var messages = fixture.Read(u => new[] { "ann", "bob" }.Select(name => u.GetRepository<IMessageRepository>().FindLatest(recipient: MessageAddressCollection.Parse($"{name}@{domain}"))).ToList());
            Assert.NotNull(messages[0]);
            Assert.Null(messages[1]);
        }

        [Fact]
        public async Task An_html_bot_turns_its_links_into_markup_and_unreadable_coordinates_are_refused()
        {
            var to = Guid.NewGuid().ToString("N") + "@example.org";

            await ExecuteBehindLicenceAsync("bot-test-email-links", new Dictionary<string, object> { ["To"] = to });

            var message = fixture.Read(u => u.GetRepository<IMessageRepository>().FindLatest(recipient: MessageAddressCollection.Parse(to)));
            // The link must come out as an anchor whose text is the URL itself, followed by a
            // <br>.
            Assert.Contains("href=\"http://example.org/docs/guide\">http://example.org/docs/guide</a><br>", message.Body.Value);
            // This second bot's failure is expected to come out of the email provider unchanged,
            // since the error-handler step logs and rethrows.
            await Assert.ThrowsAsync<EmailProviderException>(() => ExecuteBehindLicenceAsync("bot-test-email-location-unreadable", new Dictionary<string, object>()));
        }

        [Fact]
        public async Task A_zenvia_location_bot_on_the_channel_its_parameter_names_sends_a_native_location()
        {
            // Twelve digits: 5511 followed by eight from 10000000 to 99999998, since Next excludes
            // its upper bound.
            var phone = "5511" + Random.Shared.Next(10000000, 99999999);

            await ExecuteBehindLicenceAsync("bot-test-zenvia-location", new Dictionary<string, object> { ["Channel"] = "WhatsApp", ["Phone"] = phone });

            // The search is narrowed to Zenvia messages for the random number, and the message's
            // channel must follow the "WhatsApp" parameter.
            var message = fixture.Read(u => u.GetRepository<IMessageRepository>().FindLatest(providerType: "Zenvia", recipient: MessageAddressCollection.Parse(phone)));
            Assert.Equal(MessageChannel.WhatsApp, message.Channel);
            Assert.Contains("\"type\":\"location\"", message.Body.Value);
        }

        [Fact]
        public async Task A_zenvia_template_bot_gives_its_template_message_with_the_fields_in_place()
        {
            // The template text has two fields, name and day, and only Name is passed below.
            SeedTemplate("bot-test-reminder", "Hello {{name}}, see you on {{day}}.");
            var name = "Ann " + Guid.NewGuid().ToString("N");

            await ExecuteBehindLicenceAsync("bot-test-zenvia-template", new Dictionary<string, object> { ["Name"] = name });

            var message = fixture.Read(u => u.GetRepository<IMessageRepository>().FindLatest(providerType: "Zenvia", recipient: MessageAddressCollection.Parse("5511900000002")));
            // Body.Text is the template filled in, with day as Monday although no parameter gives
            // it. Body.Value holds the JSON with the template id and the name field.
            Assert.Equal($"Hello {name}, see you on Monday.", message.Body.Text);
            Assert.Contains("\"templateId\":\"bot-test-reminder\"", message.Body.Value);
            Assert.Contains($"\"name\":\"{name}\"", message.Body.Value);
            Assert.Equal(MessageStatus.WaitingSend, message.Status);
            Assert.NotNull(message.OutboxId);
        }

        [Fact]
        public async Task A_zenvia_template_field_without_a_value_is_refused()
        {
            // Only Name is given, so the template's day field is left without a value, and the
            // provider's exception message must name that field.
            var error = await Assert.ThrowsAsync<ZenviaProviderException>(() =>
                ExecuteBehindLicenceAsync("bot-test-zenvia-missing-field", new Dictionary<string, object> { ["Name"] = "Ann" }));

            Assert.Contains("day", error.Message);
        }

        /// <summary>
        /// What MessageBotExecuteCommandHandler does, with an executor whose licence validator allows every bot.
        /// </summary>
        private async Task ExecuteBehindLicenceAsync(string upgradeCode, IDictionary<string, object> parameters)
        {
            using var scope = fixture.Services.CreateScope();
            var services = scope.ServiceProvider;
            var features = new FeatureCollection();
            // The request feature carries the bot's code and parameters; the service-provider
            // feature gives the later steps this scope's services.
            features.Set<IRequestFeature>(new RequestFeature(upgradeCode, parameters));
            features.Set<IServiceProviderFeature>(new ServiceProviderFeature(services));
            var context = services.GetRequiredService<IPipelineContextFactory>().Create(features);
            // ActivatorUtilities takes the executor's other constructor arguments from the scope
            // and uses the given AllowingLicenseValidator for the licence validator argument.
            var executor = ActivatorUtilities.CreateInstance<MessageBotExecutor>(services, new AllowingLicenseValidator());

            // The error handler wraps every step after it, and the events step comes before the
            // bot step whose events it must dispatch.
            var pipeline = new PipelineBuilder(services).UseErrorHandler().UseEvents();
            pipeline.UseTask<MessageBotExecutePipelineTask>(executor);

            await pipeline.Build().Invoke(context);
            // This line is reached only when the pipeline ends without an exception, so a failed
            // run completes nothing.
            services.GetRequiredService<IObjectsUnitOfWork>().Complete();
        }

        /// <summary>
        /// The template that the Zenvia API would give, put where the template parser looks first.
        /// </summary>
        private void SeedTemplate(string id, string text)
        {
            fixture.Services.GetRequiredService<ICacheProvider>().Get("MessageBot:Zenvia:Templates").Set(id, new ZenAPITemplate { Text = text }, TimeSpan.FromHours(1));
        }

        private class AllowingLicenseValidator : IMessageBotLicenseValidator
        {
            public Task ValidateAsync(MessageBot messageBot, string upgradeCode, string userName) => Task.CompletedTask;
        }
    }
}
