/*
 * Routes an incoming web hook to the provider that owns it. Handle picks the factory by the
 * command's provider type and asks it for the handler registered under the web hook name. It
 * passes the headers, parameters and raw data to that handler, then calls Complete on the unit of
 * work.
 */
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class WebHookHandleCommandHandler : ICommandHandler<WebHookHandleCommand>
    {
        private readonly IObjectsUnitOfWork unitOfWork;
        private readonly MessageProviderFactories messageProviderFactories;

        public WebHookHandleCommandHandler(IObjectsUnitOfWork unitOfWork, MessageProviderFactories messageProviderFactories)
        {
            this.unitOfWork = unitOfWork;
            this.messageProviderFactories = messageProviderFactories;
        }

        public async Task Handle(WebHookHandleCommand command, CancellationToken cancellationToken)
        {
            var handler = messageProviderFactories
                .GetFactory(command.ProviderType)
                .CreateWebHookHandler(command.WebHookName);
            await handler.HandleAsync(command.Headers, command.Parameters, command.Data, cancellationToken);
            // Complete is reached only if the handler finishes without throwing.
            unitOfWork.Complete();
        }
    }
}
