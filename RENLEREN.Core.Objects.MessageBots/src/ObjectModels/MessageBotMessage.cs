/*
 * Describes one message a bot can send. It holds a content type together with optional text,
 * template, location, referenced files and an external file. Every content field is nullable, and
 * the value object compares all of them as components.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared.ObjectModels;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBotMessage : ValueObject
    {
        public string? Name { get; set; }
        public string? Description { get; set; }
        public MessageContentType ContentType { get; set; }
        public string? Text { get; set; }
        public MessageBotMessageTemplate? Template { get; set; }
        public MessageBotMessageLocation? Location { get; set; }
        /// <summary>
        /// References to other objects, not the file contents themselves.
        /// </summary>
        public List<ObjectReference>? Files { get; set; }
        public MessageBotExternalFile? ExternalFiles { get; set; }
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Yields every property as an atomic value, with Text placed ahead of ContentType.
        /// </summary>
        protected override IEnumerable<object?> GetAtomicValues()
        {
            yield return Name;
            yield return Description;
            yield return Text;
            yield return ContentType;
            yield return Template;
            yield return Location;
            yield return Files;
            yield return ExternalFiles;
        }
    }
}
