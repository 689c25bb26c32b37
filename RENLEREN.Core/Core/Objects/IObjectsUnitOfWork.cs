using RENLEREN.Core.BuildingBlocks.Domain;

namespace RENLEREN.Core.Objects
{
    /// <summary>
    /// The unit of work of the objects modules, resolved from the container.
    /// </summary>
    public interface IObjectsUnitOfWork : IUnitOfWork
    {
    }
}
