namespace RENLEREN.Core.BuildingBlocks.Domain
{
    /// <summary>
    /// A unit of work: hands out repositories bound to one connection and transaction, and on
    /// Complete commits and publishes the domain events of the aggregates they stored.
    /// </summary>
    public interface IUnitOfWork
    {
        TRepository GetRepository<TRepository>();

        void Complete();
    }
}
