using RENLEREN.Core.Objects;

namespace RENLEREN.Core.BuildingBlocks.Domain.Events
{
    /// <summary>
    /// Registers event handler types. Subclasses (public or not) are found by EventDispatcher in
    /// the assemblies it scans and call AddHandler in their parameterless constructor.
    /// </summary>
    public abstract class EventProfiler
    {
        private readonly List<Type> handlerTypes = new List<Type>();

        protected EventProfiler()
        {
        }

        public IReadOnlyList<Type> HandlerTypes => handlerTypes;

        protected void AddHandler<THandler>() where THandler : IEventHandler
        {
            if (!handlerTypes.Contains(typeof(THandler)))
                handlerTypes.Add(typeof(THandler));
        }
    }
}
