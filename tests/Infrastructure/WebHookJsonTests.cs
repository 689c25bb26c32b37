/*
 * These tests check that the module's IJsonSerializer keeps each item of a polymorphic content
 * list as its own concrete type. One test reads a Zenvia message webhook payload, and the other
 * reads a MessageContentMixed built in code. Each value is written to JSON and read back before
 * the assertions. The serializer comes from the container shared through the "module" collection
 * fixture.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.MessageBots.Contents;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
using RENLEREN.Core.Objects.Shared.Serialization;
using Xunit;

namespace RENLEREN.Core.Objects.MessageBots.Tests.Infrastructure
{
    [Collection("module")]
    public class WebHookJsonTests
    {
        private readonly ModuleFixture fixture;

        public WebHookJsonTests(ModuleFixture fixture) => this.fixture = fixture;

        [Fact]
        public void Each_content_of_a_message_webhook_is_read_and_written_back_as_its_own_kind()
        {
            const string json = @"{ ""id"": ""evt-1"", ""type"": ""MESSAGE"", ""channel"": ""whatsapp"", ""direction"": ""IN"",
  ""message"": { ""id"": ""msg-1"", ""from"": ""5511999990000"", ""to"": ""bot"", ""channel"": ""whatsapp"", ""direction"": ""IN"",
    ""timestamp"": ""2026-12-13T10:00:00Z"", ""visitor"": { ""name"": ""Ann"" },
    ""contents"": [
      { ""type"": ""text"", ""text"": ""Hi"" },
      { ""type"": ""template"", ""templateId"": ""t-1"", ""fields"": { ""name"": ""Ann"" } },
      { ""type"": ""location"", ""latitude"": -23.5, ""longitude"": -46.6, ""name"": ""Office"" },
      { ""type"": ""sticker"", ""url"": ""x"" } ] } }";

            var serializer = fixture.Services.GetRequiredService<IJsonSerializer>();
            // The payload is read, written and read again, so the assertions also cover writing: a
            // content that lost its "type" on output would not come back as its own class.
            var model = serializer.Deserialize<ZenAPIWebHookMessageServiceModel>(serializer.Serialize(serializer.Deserialize<ZenAPIWebHookMessageServiceModel>(json)));

            Assert.Equal("evt-1", model.Id);
            Assert.Equal("Ann", model.Message.Visitor.Name);
            var contents = model.Message.Contents;
            // Assert.IsType both checks the exact class and returns the cast value, so each line
            // proves the kind and one field of that kind.
            Assert.Equal("Hi", Assert.IsType<ZenAPITextContent>(contents[0]).Text);
            Assert.Equal("Ann", Assert.IsType<ZenAPITemplateContent>(contents[1]).Fields["name"]);
            Assert.Equal(-46.6, Assert.IsType<ZenAPILocationContent>(contents[2]).Longitude);
            // No content class here matches "sticker", yet the read must not fail: the item lands
            // in the unknown-content model with its type name kept through the round trip.
            Assert.Equal("sticker", Assert.IsType<ZenAPIUnknownContentServiceModel>(contents[3]).Type);
        }

        [Fact]
        public void Mixed_contents_are_written_and_read_back_as_their_own_kind()
        {
            var serializer = fixture.Services.GetRequiredService<IJsonSerializer>();
            var mixed = new MessageContentMixed();
            mixed.AddContent(new MessageContentText("Hello"));
            mixed.AddContent(new MessageContentLocation(-23.5, -46.6, "Office"));

            // This is a single write and read, so the mixed container must store enough in its
            // JSON to rebuild each inner content as MessageContentText or MessageContentLocation.
            var read = serializer.Deserialize<MessageContentMixed>(serializer.Serialize(mixed));

            Assert.Equal("Hello", Assert.IsType<MessageContentText>(read.Contents[0]).Text);
            Assert.Equal(-46.6, Assert.IsType<MessageContentLocation>(read.Contents[1]).Lng);
        }
    }
}
