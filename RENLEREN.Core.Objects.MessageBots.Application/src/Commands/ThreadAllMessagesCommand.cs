/*
 * Data-free command whose type alone triggers threading of all stored messages.
 */
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class ThreadAllMessagesCommand : CommandBase
    {
    }
}
