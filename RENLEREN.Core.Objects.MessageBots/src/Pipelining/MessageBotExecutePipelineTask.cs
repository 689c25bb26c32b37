using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Logging;
using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Core.Objects.MessageBots.Pipelining
{
    /// <summary>
    /// Pipeline task that runs the message bot named by the request's upgrade code. It logs the
    /// request, loads the bot from the object store and fails with MessageBotNotFoundException if
    /// it is missing. It then runs the executor and the rest of the pipeline inside one scoped log
    /// item.
    /// </summary>
    public class MessageBotExecutePipelineTask : PipelineTask<ObjectContext>
    {
        private readonly IMessageBotExecutor messageBotExecutor;
        private readonly IObjectStore<MessageBot> store;
        private readonly ILogger<MessageBotExecutePipelineTask> logger;

        public MessageBotExecutePipelineTask(
            IMessageBotExecutor messageBotExecutor,
            IObjectStore<MessageBot> store,
            ILogger<MessageBotExecutePipelineTask> logger)
        {
            this.messageBotExecutor = messageBotExecutor;
            this.store = store;
            this.logger = logger;
        }

        public override async Task InvokeAsync(ObjectContext context, PipelineTaskInvokeDelegate next)
        {
            // Renders parameters as key=value pairs joined by ';', so {a:1, b:2} logs as
            // "a=1;b=2"; null parameters log as an empty string.
            logger.Debug("Executing MessageBot {0} - Parameters: {1}", context.Request.UpgradeCode,
              string.Join(";", context.Request.Parameters?.Select(p => $"{p.Key}={p.Value}") ?? Enumerable.Empty<string>()));

            MessageBot messageBot = store.Get(context.Request.UpgradeCode) ??
              throw MessageBotNotFoundException.Create(context.Request.UpgradeCode);

            // next is called inside the using block, so later tasks also run under this log item,
            // which is disposed only after they return.
            using (IScopedLoggerItem scopedLogger = context.ScopedLogger.StartItem<MessageBotExecutePipelineTask>("Execução do Bot de Mensagens"))
            {
                scopedLogger.AssignObject(context.Request.UpgradeCode);

                // Passes the raw request parameters and the whole context to the executor.
                await messageBotExecutor.ExecuteAsync(messageBot, context.Request.Parameters, context);

                await next(context);
            }

            // Only reached when execution and every later task finish without throwing.
            logger.Debug("MessageBot {0} executed.", context.Request.UpgradeCode);
        }
    }
}
