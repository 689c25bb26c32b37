using RENLEREN.Core.Objects.Pipelining;
using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Extensions.Objects
{
    /// <summary>
    /// Adds the framework's common steps to a pipeline.
    /// </summary>
    public static class UsePipelineExtensions
    {
        /// <summary>
        /// Adds a step that logs a failure of the later steps through the scoped logger and rethrows it.
        /// </summary>
        public static TBuilder UseErrorHandler<TBuilder>(this TBuilder builder)
            where TBuilder : IPipelineBuilder
        {
            builder.UseTask<ErrorHandlerPipelineTask>();
            return builder;
        }

        /// <summary>
        /// Adds a step that sets the EventDispatcherFeature with the registered IEventDispatcher, so the events the later
        /// steps add are dispatched.
        /// </summary>
        public static TBuilder UseEvents<TBuilder>(this TBuilder builder)
            where TBuilder : IPipelineBuilder
        {
            builder.UseTask<EventsPipelineTask>();
            return builder;
        }
    }
}
