/*
 * Describes one message bot: its display name, declared parameters, data source, optional
 * settings, provider and messages. It is a value object, and its lookup helpers search parameters
 * and data source members by name, ignoring case. It also exposes its parameters through IObject
 * and a validation result list through IValidatable.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;
using RENLEREN.Core.Objects.Shared.Validations;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBot : ValueObject, IObject, IValidatable
    {
        public string DisplayName { get; set; }
        public List<MessageBotParameter> Parameters { get; set; }
        public DataSource DataSource { get; set; }
        public MessageBotSettings? Settings { get; set; }
        public IMessageProvider? Provider { get; set; }
        public List<MessageBotMessage>? Messages { get; set; }

        /// <summary>
        /// Explicit implementation returns the private list created with the instance, which
        /// GetAtomicValues does not yield.
        /// </summary>
        IList<ValidationResult> IValidatable.ValidationResults => _validations;
        /// <summary>
        /// Exposes the same Parameters list through a read-only interface; this is not a separate
        /// copy.
        /// </summary>
        IReadOnlyCollection<IObjectParameter> IObject.Parameters => Parameters;

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Yields the bot's components in a fixed order for the ValueObject base.
        /// </summary>
        protected override IEnumerable<object?> GetAtomicValues()
        {
            yield return DisplayName;
            yield return Parameters;
            yield return DataSource;
            yield return Provider;
            yield return Settings;
            yield return Messages;
        }

        /// <summary>
        /// Returns null both when Messages is null and when it is empty.
        /// </summary>
        public MessageBotMessage? GetFirstMessage()
        {
            return Messages?.FirstOrDefault();
        }

        /// <summary>
        /// Uses an ordinal, case-insensitive match, so "cliente" finds a parameter named "Cliente";
        /// it returns the first match, or null if none is found or Parameters is null.
        /// </summary>
        public MessageBotParameter? FindParameter(string name)
        {
            return Parameters?.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Both DataSource and its Members may be null, and either case gives null; otherwise it
        /// returns the first member whose name matches, ignoring case.
        /// </summary>
        public DataSourceMember? FindDataSourceMember(string name)
        {
            return DataSource?.Members?.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private readonly IList<ValidationResult> _validations = new List<ValidationResult>();
    }
}
