/*
 * Holds the per-run state of a message bot: the user, upgrade code, placeholder marks, an event
 * dispatcher and a queue over the bot's messages. The constructor queues the messages and dequeues
 * the first one at once, so Message is already set, or null, once construction ends, and
 * NextMessage advances it. The factory starts from the object context's marks, adds one parameter
 * placeholder per declared bot parameter and one data-source placeholder per declared member, then
 * constructs the context. Evaluate and TryGetValue both read these marks.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Pipelining.Features;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;
using RENLEREN.Core.Objects.Shared.PlaceHolders;
using RENLEREN.Core.Objects.Shared.Pipelining;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    public class MessageBotContext
    {
        private readonly TextEvaluator _textEvaluator;
        /// <summary>
        /// A copy of the bot's messages, so dequeuing never alters messageBot.Messages.
        /// </summary>
        private readonly Queue<MessageBotMessage> _messages;
        private readonly IEventDispatcher _eventDispatcher;

        internal MessageBotContext(MessageBot messageBot, string userName, UpgradeCode upgradeCode, PlaceHolderCollection marks, IEventDispatcher eventDispatcher)
        {
            Guard.Argument(messageBot, nameof(messageBot)).Against.Null();
            Guard.Argument(userName, nameof(userName)).Against.NullOrWhiteSpace();
            Guard.Argument(upgradeCode, nameof(upgradeCode)).Against.Default();
            Guard.Argument(marks, nameof(marks)).Against.Null();
            // The factory passes the dispatcher through ?., so a context lacking
            // EventDispatcherFeature is rejected here.
            Guard.Argument(eventDispatcher, nameof(eventDispatcher)).Against.Null();

            this.MessageBot = messageBot;
            this.UpgradeCode = upgradeCode;
            this.UserName = userName;
            this.Marks = marks;
            this._eventDispatcher = eventDispatcher;

            this._textEvaluator = TextEvaluator.CreateDefault();
            // A null Messages collection makes the Queue constructor throw ArgumentNullException.
            this._messages = new Queue<MessageBotMessage>(messageBot.Messages);

            this.NextMessage();
        }

        public string UserName { get; }

        public MessageBot MessageBot { get; }

        public UpgradeCode UpgradeCode { get; }

        public PlaceHolderCollection Marks { get; }

        public MessageBotMessage Message { get; private set; }

        public ObjectModels.IMessageProvider Provider => this.MessageBot.Provider;

        /// <summary>
        /// A null placeholder returns false with default(T) instead of querying the marks.
        /// </summary>
        public bool TryGetValue<T>(string placeholder, out T value)
        {
            if (placeholder != null && this.Marks.TryGetValue(placeholder, out value))
                return true;
            value = default(T);
            return false;
        }

        public string Evaluate(string text)
        {
            // Null, empty or whitespace text is returned unchanged without evaluation, so "  "
            // stays "  ".
            return string.IsNullOrWhiteSpace(text) ? text : this._textEvaluator.Evaluate(text, this.Marks);
        }

        public void AddEvent(EventBase e) => this._eventDispatcher.Dispatch(e);

        /// <summary>
        /// Returns false and clears Message once the queue is exhausted; later calls keep returning
        /// false.
        /// </summary>
        internal bool NextMessage()
        {
            if (this._messages.Any())
            {
                this.Message = this._messages.Dequeue();
                return true;
            }

            this.Message = null;
            return false;
        }
    }

    internal class MessageBotContextFactory
    {
        public MessageBotContextFactory()
        {
        }

        /// <summary>
        /// parameters and record are optional; when null, no marks of that kind are added.
        /// </summary>
        public MessageBotContext Create(MessageBot messageBot, IDictionary<string, object> parameters, IDictionary<string, object> record, ObjectContext context)
        {
            Guard.Argument(messageBot, nameof(messageBot)).Against.Null();
            Guard.Argument(context, nameof(context)).Against.Null();

            var marks = context.CreateMarks();
            if (parameters != null)
            {
                marks.AddRange(CreateParametersMarks(messageBot, parameters));
            }
            if (record != null)
            {
                marks.AddRange(CreateDataSourceMarks(messageBot, record));
            }

            return new MessageBotContext(
                messageBot,
                context.Session.UserName,
                context.Request.UpgradeCode,
                marks,
                context.Features.Get<EventDispatcherFeature>()?.Dispatcher);
        }

        public void Release(MessageBotContext context)
        {
            if (context is IDisposable disposable) disposable.Dispose();
        }

        /// <summary>
        /// Yields one placeholder per declared bot parameter, matching supplied names
        /// case-insensitively. For example, {"customerid": 5} fills the declared "CustomerId" with
        /// 5. An undeclared supplied key is ignored, and a missing one yields a null value. Two
        /// keys differing only by case make the dictionary constructor throw ArgumentException. The
        /// body runs lazily, when AddRange enumerates it.
        /// </summary>
        public static IEnumerable<PlaceHolder> CreateParametersMarks(MessageBot messageBot, IDictionary<string, object> parameters)
        {
            if (messageBot.Parameters != null)
            {
                var parameterIgnoreCase = new Dictionary<string, object>(parameters, StringComparer.OrdinalIgnoreCase);

                foreach (var parameter in messageBot.Parameters)
                {
                    parameterIgnoreCase.TryGetValue(parameter.Name, out var value);
                    yield return PlaceHolderFactory.Parameter(parameter.Name, value, parameter.DataType);
                }
            }
        }

        public static IEnumerable<PlaceHolder> CreateDataSourceMarks(MessageBot messageBot, IDictionary<string, object> record)
        {
            // Lookup uses the record's own key comparer, and a member missing from the record gets
            // a null value.
            if (messageBot.DataSource?.Members != null)
            {
                foreach (var datasourceMember in messageBot.DataSource.Members)
                {
                    record.TryGetValue(datasourceMember.Name, out var value);
                    yield return PlaceHolderFactory.DataSourceMember(
                        messageBot.DataSource.Name,
                        datasourceMember.Name,
                        value,
                        datasourceMember.DataType);
                }
            }
        }
    }
}
