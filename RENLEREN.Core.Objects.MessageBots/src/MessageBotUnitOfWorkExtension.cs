/*
 * Lightweight struct view over a unit of work that hands out the message and outbox repositories.
 */
using RENLEREN.Core.BuildingBlocks.Domain;
using RENLEREN.Core.Objects.MessageBots.Repositories;

namespace RENLEREN.Core.Objects.MessageBots
{
    public struct MessageBotUnitOfWorkExtension
    {
        /// <summary>
        /// A default instance of this struct skips the constructor, so this field stays null and
        /// both repository properties then fail on access.
        /// </summary>
        private readonly IUnitOfWork unitOfWork;

        public MessageBotUnitOfWorkExtension(IUnitOfWork unitOfWork)
        {
            // Rejects a null unit of work at construction, so the properties never hit a missing
            // reference when the constructor was used.
            Guard.Argument(unitOfWork, nameof(unitOfWork)).Against.Null();
            this.unitOfWork = unitOfWork;
        }

        /// <summary>
        /// Asks the unit of work on every access; nothing is cached in the struct.
        /// </summary>
        public IMessageRepository MessageRepository => unitOfWork.GetRepository<IMessageRepository>();

        public IMessageOutboxRepository MessageOutboxRepository => unitOfWork.GetRepository<IMessageOutboxRepository>();
    }
}
