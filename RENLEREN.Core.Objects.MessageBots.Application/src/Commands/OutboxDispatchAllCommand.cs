/*
 * Data-free command whose type alone triggers dispatch of every outbox.
 */
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class OutboxDispatchAllCommand : CommandBase
    {
    }
}
