/*
 * Adds the MessageBot() entry point to an objects unit of work, e.g.
 * unitOfWork.MessageBot().MessageOutboxRepository.
 */
using RENLEREN.Core.BuildingBlocks.Domain;
using RENLEREN.Core.Objects.MessageBots;
using RENLEREN.Core.Objects.MessageBots.Repositories;
using RENLEREN.Core.Objects;

namespace RENLEREN.Extensions.Objects
{
    public static class MessageBotUnitOfWorkExtensions
    {
        /// <summary>
        /// Creates a new struct on each call; a null unit of work makes its constructor guard
        /// throw.
        /// </summary>
        public static MessageBotUnitOfWorkExtension MessageBot(this IObjectsUnitOfWork unitOfWork)
        {
            return new MessageBotUnitOfWorkExtension(unitOfWork);
        }
    }
}
