/*
 * Runs a message bot, named by its upgrade code, as a pipeline. Handle checks the command and
 * packs the upgrade code, parameters, cancellation token and service provider into a feature
 * collection. The factory turns that collection into a pipeline context. A pipeline of error
 * handling, events and the bot executor is then built and invoked on that context, and Complete
 * runs after it finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Application.Commands;
using RENLEREN.Core.Objects.MessageBots.Application.Contracts;
using RENLEREN.Core.Objects.Shared;
using RENLEREN.Core.Objects.Shared.Pipelining;
using RENLEREN.Core.Objects.Shared.Pipelining.Features;
using RENLEREN.Extensions.Objects;

namespace RENLEREN.Core.Objects.MessageBots.Application.CommandHandlers
{
    public class MessageBotExecuteCommandHandler : ICommandHandler<MessageBotExecuteCommand>
    {
        private readonly IServiceProvider serviceProvider;
        private readonly IPipelineContextFactory pipelineContextFactory;
        private readonly IObjectsUnitOfWork unitOfWork;

        public MessageBotExecuteCommandHandler(IServiceProvider serviceProvider, IPipelineContextFactory pipelineContextFactory, IObjectsUnitOfWork unitOfWork)
        {
            this.serviceProvider = serviceProvider;
            this.pipelineContextFactory = pipelineContextFactory;
            this.unitOfWork = unitOfWork;
        }
        public async Task Handle(MessageBotExecuteCommand command, CancellationToken cancellationToken)
        {
            // The command constructor already checks these values, but a command built through its
            // protected parameterless constructor would carry nulls, so they are checked again
            // here.
            Guard.Argument(command, nameof(command)).Against.Null();
            Guard.Argument(command.UpgradeCode, nameof(command.UpgradeCode)).Against.NullOrWhiteSpace();
            Guard.Argument(command.Parameters, nameof(command.Parameters)).Against.Null();
            var features = new FeatureCollection();
            features.Set<IRequestFeature>(new RequestFeature(command.UpgradeCode, command.Parameters));
            features.Set<ICancellationTokenFeature>(new CancellationTokenFeature(cancellationToken));
            features.Set<IServiceProviderFeature>(new ServiceProviderFeature(serviceProvider));
            var context = pipelineContextFactory.Create(features);
            await new PipelineBuilder(serviceProvider)
                .UseErrorHandler()
                .UseEvents()
                .UseMessageBotExecutor()
            .Build()
                .Invoke(context);
            // If the pipeline throws, this line is not reached and the unit of work is not
            // completed.
            unitOfWork.Complete();
        }
    }
}
