/*
 * Receives Zenvia status-update webhooks and moves the stored outgoing message to sent, delivered,
 * read or error status, using the timestamp from the payload. The interface entry point only turns
 * the raw JSON into the typed model and passes it to the public HandleAsync, which does all the
 * work synchronously and returns a completed task. The message is looked up by the Zenvia provider
 * name plus the id Zenvia assigned to it. When no stored message matches, the payload is dropped
 * silently. When one does match, the repository update runs after any status branch, including
 * when the code matched none of them.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.WebHooks
{
    using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;
    using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.Validators;
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;
    using RENLEREN.Core.Objects.MessageBots.Repositories;
    using RENLEREN.Core.Objects.Shared.Serialization;
    using RENLEREN.Core.Objects.Shared.WebHooks;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    public class ZenAPIMessageStatusWebHookHandler : IWebHookHandler
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly IJsonSerializer serializer;

        public ZenAPIMessageStatusWebHookHandler(
            IObjectsUnitOfWork unitOfWork,
            IJsonSerializer serializer)
        {
            this.unitOfWork = unitOfWork;
            this.serializer = serializer;
        }

        /// <summary>
        /// The headers and parameters are not read; only the JSON body drives the update.
        /// </summary>
        async Task IWebHookHandler.HandleAsync(IDictionary<string, string> headers, IDictionary<string, string> parameters, string json, CancellationToken cancellationToken)
        {
            Guard.Argument(json, nameof(json)).Against.Null();

            var data = this.serializer.Deserialize<ZenAPIWebHookMessageStatusServiceModel>(json);

            await this.HandleAsync(data, cancellationToken);
        }

        public Task HandleAsync(ZenAPIWebHookMessageStatusServiceModel data, CancellationToken cancellationToken)
        {
            Guard.Argument(data, nameof(data)).Against.Null();

            ZenviaWebHookMessageStatusServiceModelValidator.Validate(data);

            var messageRepository = this.unitOfWork.GetRepository<IMessageRepository>();
            // A payload for a message this system never stored returns null here, and the whole
            // webhook becomes a no-op.
            var message = messageRepository.GetByProviderId(ZenviaProviderConstants.ProviderName, new MessageProviderId(data.MessageId));

            if (message != null)
            {
                // All code comparisons ignore case, so "sent" and "SENT" behave the same. An
                // unrecognised code changes nothing on the message, but Update on the repository
                // still runs.
                if ("SENT".Equals(data.MessageStatus.Code, StringComparison.OrdinalIgnoreCase))
                {
                    // Only the sent transition receives the provider id again, together with the
                    // timestamp.
                    message.SetSentStatus(new MessageProviderId(data.MessageId), data.MessageStatus.Timestamp);
                }
                else if ("DELIVERED".Equals(data.MessageStatus.Code, StringComparison.OrdinalIgnoreCase))
                {
                    message.SetDeliveredStatus(data.MessageStatus.Timestamp);
                }
                else if ("READ".Equals(data.MessageStatus.Code, StringComparison.OrdinalIgnoreCase))
                {
                    message.SetReadStatus(data.MessageStatus.Timestamp);
                }
                else if ("NOT_DELIVERED".Equals(data.MessageStatus.Code, StringComparison.OrdinalIgnoreCase) ||
                    "REJECTED".Equals(data.MessageStatus.Code, StringComparison.OrdinalIgnoreCase))
                {
                    var causeDetails = new List<string>();
                    // One builder is shared: it is cleared before each cause and cleared again
                    // before the final text is assembled.
                    var sb = new StringBuilder();

                    if (data.MessageStatus.Causes != null)
                    {
                        foreach (var cause in data.MessageStatus.Causes)
                        {
                            sb.Clear();

                            sb.AppendLine($"Code: {cause.ChannelErrorCode}");

                            // `?.Length > 0` is false for both null and empty strings, so blank
                            // reasons and details add no line.
                            if (cause.Reason?.Length > 0)
                            {
                                sb.AppendLine($"Reason: {cause.Reason}");
                            }

                            if (cause.Details?.Length > 0)
                            {
                                sb.AppendLine($"Details: {cause.Details}");
                            }

                            causeDetails.Add(sb.ToString());
                        }
                    }

                    sb.Clear();

                    sb.Append(data.MessageStatus.Description);

                    if (causeDetails.Count > 0)
                    {
                        // For description "Failed" and two causes with codes 470 and 471 and no
                        // reason, the text is "Failed", a line break, "Code: 470" plus a line
                        // break, "\r\n\r\n", then "Code: 471" plus a line break. With no causes,
                        // it is the description alone.
                        sb.AppendLine().Append(string.Join("\r\n\r\n", causeDetails));
                    }

                    message.SetErrorStatus(sb.ToString(), data.MessageStatus.Timestamp);
                }

                messageRepository.Update(message);
            }

            return Task.CompletedTask;
        }
    }
}
