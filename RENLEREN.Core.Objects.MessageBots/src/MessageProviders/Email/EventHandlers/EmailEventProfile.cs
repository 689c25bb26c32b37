/*
 * Email provider event profile whose constructor registers no handlers.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Events;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.EventHandlers
{
    internal class EmailEventProfile : EventProfiler
    {
        public EmailEventProfile()
        {
        }
    }
}
