/*
 * Data-free command whose type alone triggers receiving for all inboxes.
 */
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class InboxReceiveCommand : CommandBase
    {
    }
}
