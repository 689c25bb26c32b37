/*
 * Runs a message bot. It turns the bot's parameters into marks and checks the license and the
 * bot's validation results. It then builds one message per data source row, or a single message
 * when the bot has no query. For each message, ExecuteOneTime has the provider's handler build it,
 * records a request, links or creates the outbox and inbox, and adds the message to the unit of
 * work's repository. Rows come from one connection, optionally inside a transaction that is
 * committed once every row's message is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests;
using RENLEREN.Core.Objects.MessageBots.Models.MessageInboxes;
using RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes;
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Data;
using RENLEREN.Core.Objects.Shared.Events;
using RENLEREN.Core.Objects.Shared.Logging;
using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;
using RENLEREN.Core.Objects.Shared.Pipelining;
using RENLEREN.Core.Objects.Shared.PlaceHolders;
using RENLEREN.Core.Objects.Shared.Sql.Parsers;
using RENLEREN.Core.Objects.Shared.Validations;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
    using Localization;

    public class MessageBotExecutor : IMessageBotExecutor
    {
        private readonly ISqlParserBuilderFactory sqlParserBuilderFactory;
        private readonly IDbConnectionContextProvider dbConnectionContextProvider;
        private readonly IDbDataManagerFactory dataProviderFactory;
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IMessageBotLicenseValidator messageBotExecutorLicenseValidator;
        private readonly MessageProviderFactories providerFactories;

        public MessageBotExecutor(
            ISqlParserBuilderFactory sqlParserBuilderFactory,
            IDbConnectionContextProvider dbConnectionContextProvider,
            IDbDataManagerFactory dataProviderFactory,
            IObjectsUnitOfWork unitOfWork,
            IMessageBotLicenseValidator messageBotExecutorLicenseValidator,
            MessageProviderFactories providerFactories)
        {
            this.sqlParserBuilderFactory = sqlParserBuilderFactory;
            this.dbConnectionContextProvider = dbConnectionContextProvider;
            this.dataProviderFactory = dataProviderFactory;
            this.unitOfWork = unitOfWork;
            this.messageBotExecutorLicenseValidator = messageBotExecutorLicenseValidator;
            this.providerFactories = providerFactories;
        }

        public async Task ExecuteAsync(MessageBot messageBot, IDictionary<string, object> parameters, ObjectContext context)
        {
            Guard.Argument(messageBot, nameof(messageBot)).Against.Null();
            Guard.Argument(context, nameof(context)).Against.Null();
            Guard.Argument(parameters, nameof(parameters)).Against.Null();

            // Marks built from the bot's parameters feed the SQL parser below, both as
            // pre-execution conditions and for evaluation.
            var marks = context.CreateMarks(MessageBotContextFactory.CreateParametersMarks(messageBot, parameters));

            // Runs before validation and before the data source is queried, so any failure it
            // raises stops the bot before the database is touched.
            await messageBotExecutorLicenseValidator.ValidateAsync(messageBot, context.Request.UpgradeCode, context.Session.UserName);

            if (messageBot is IValidatable validatable)
            {
                // Only results with Error severity stop the run; the exception then carries every
                // result of the bot, warnings and infos as well.
                var errorResults = validatable.ValidationResults.Where(v => v.Severity == ValidationSeverity.Error).ToList();

                if (errorResults.Any())
                    throw ValidationException.Create(messageBot, validatable.ValidationResults);
            }

            if (!messageBot.Messages.Any())
                return;

            var dataSource = messageBot.DataSource?.DB;

            // A query is used only when a DB data source exists and its SQL has non-blank text;
            // otherwise the else branch builds exactly one message with a null record.
            if (dataSource != null && string.IsNullOrWhiteSpace(dataSource.Sql?.Text) == false)
            {
                var sql = dataSource.Sql.Text;
                // A definition without settings runs with the settings' defaults.
                var settings = messageBot.Settings ?? new MessageBotSettings();

                // The SQL is rewritten with the parameter marks before it runs; the logger and the
                // executed-command event both receive this parsed text, not the stored one.
                sql = sqlParserBuilderFactory
                    .Create()
                    .UsePreExecutionConditions(marks)
                    .UseEvaluator(marks, true)
                    .Build()
                    .Parse(sql);

                var connection = dbConnectionContextProvider.Get(dataSource.ConnectionId);
                // With UseDbTransaction off, transaction stays null and every transaction call
                // below is skipped through the null-conditional operator.
                var transaction = settings.UseDbTransaction ? connection.BeginTransaction() : null;

                using (var dataSourceLogger = context.ScopedLogger.StartItem<MessageBotExecutor>("Fonte de Dados do Bot de Mensagens"))
                {
                    dataSourceLogger.SetScript(sql, "sql");

                    try
                    {
                        using (var dataProvider = dataProviderFactory.Create(connection))
                        {
                            // SingleMessage caps the query at one row, so at most one message is
                            // built; otherwise null is passed as the row limit.
                            var maxRows = settings.SingleMessage ? (int?)1 : null;
                            // The rows are gathered into one list that the logged counts, the
                            // executed-command event and the loop below all share.
                            var records = dataProvider.SelectAll(sql, maxRows).ToList();
                            var diag = dataProvider.GetDiagnostics();

                            dataSourceLogger.SetResult(diag.ColumnCount, diag.RowCount);

                            context.AddEvent(new SqlCommandExecutedEvent("Comando SQL da Fonte de Dados do Bot de Mensagens Executado", context.Session.UserName, messageBot.DisplayName, context.Request.UpgradeCode, dataSource.ConnectionId, sql, diag.ElapsedTime, records));

                            // Rows are handled one after another; an exception from any row ends
                            // the loop, so later rows build no message and the transaction is not
                            // committed.
                            foreach (var record in records)
                            {
                                await ExecuteOneTime(messageBot, parameters, record, context);
                            }

                            transaction?.Commit();
                            transaction?.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        dataSourceLogger.SetError(ex);

                        // On failure the transaction is disposed without a commit, the error is
                        // logged on the scoped item, and the exception is rethrown unchanged.
                        transaction?.Dispose();

                        throw;
                    }
                }
            }
            else
            {
                await ExecuteOneTime(messageBot, parameters, null, context);
            }
        }

        /// <summary>
        /// Builds, records and queues one message; record is the current row, or null when the
        /// bot has no query.
        /// </summary>
        private async Task ExecuteOneTime(MessageBot messageBot, IDictionary<string, object> parameters, IDictionary<string, object> record, ObjectContext context)
        {
            var messageBotContextFactory = new MessageBotContextFactory();
            var messageBotContext = messageBotContextFactory.Create(messageBot, parameters, record, context);
            // The bot's provider type selects the factory; a blank or unregistered type makes
            // GetFactory throw before any logging item is started.
            var providerFactory = this.providerFactories.GetFactory(messageBotContext.MessageBot.Provider.Type);
            var handler = providerFactory.CreateMessageBotExecutionHandler();

            using (var creatingMessageLogger = context.ScopedLogger.StartItem<MessageBotExecutor>($"Criando mensagem ({messageBotContext.MessageBot.Provider.Type})"))
            {
                try
                {
                    var message = await handler.HandleAsync(messageBotContext, context.CancellationToken);

                    // The request id and the outbox and inbox links are set on the message before
                    // it is added to the message repository.
                    SaveRequest(message, context.Session.UserName, messageBotContext.UpgradeCode, parameters);
                    SavePrototypes(message);

                    this.unitOfWork.GetRepository<IMessageRepository>().Add(message);
                }
                catch (Exception ex)
                {
                    // The error is recorded on this item's log entry and rethrown to ExecuteAsync,
                    // which then stops processing rows.
                    creatingMessageLogger.SetError(ex);

                    throw;
                }
                finally
                {
                    // The context is released whether the message was built or not.
                    messageBotContextFactory.Release(messageBotContext);
                }
            }
        }

        /// <summary>
        /// Creates a fresh request record for every message, even when several rows share the same
        /// parameters. It adds the record to the request repository and stores its id on the
        /// message.
        /// </summary>
        private void SaveRequest(Message message, string userName, UpgradeCode upgradeCode, IDictionary<string, object> parameters)
        {
            var request = MessageBotRequest.Create(upgradeCode, userName, parameters);

            this.unitOfWork.GetRepository<IMessageBotRequestRepository>().Add(request);

            message.SetRequest(request.Id);
        }

        /// <summary>
        /// Links the message to the outbox and inbox that its handler prototyped in message.Temp.
        /// If the prototype's id is already stored, that entity is reused unchanged. Otherwise a
        /// new one is created from the prototype's display name and settings and the message's
        /// provider type. A null prototype leaves that link unset.
        /// </summary>
        private void SavePrototypes(Message message)
        {
            var outboxPrototype = message.Temp.Outbox;

            if (outboxPrototype != null)
            {
                var outboxId = new MessageOutboxId(outboxPrototype.Id);
                var existingOutbox = this.unitOfWork.GetRepository<IMessageOutboxRepository>().Get(outboxId);

                if (existingOutbox == null)
                {
                    existingOutbox = MessageOutbox.Create(outboxId, outboxPrototype.DisplayName, message.ProviderType, outboxPrototype.Settings);

                    this.unitOfWork.GetRepository<IMessageOutboxRepository>().Add(existingOutbox);
                }

                message.SetOutbox(existingOutbox.Id);
            }

            var inboxPrototype = message.Temp.Inbox;

            if (inboxPrototype != null)
            {
                var inboxId = new MessageInboxId(inboxPrototype.Id);
                var existingInbox = this.unitOfWork.GetRepository<IMessageInboxRepository>().Get(inboxId);

                if (existingInbox == null)
                {
                    existingInbox = MessageInbox.Create(inboxId, inboxPrototype.DisplayName, message.ProviderType, inboxPrototype.Settings);

                    this.unitOfWork.GetRepository<IMessageInboxRepository>().Add(existingInbox);
                }

                message.SetInbox(existingInbox.Id);
            }
        }
    }
}
