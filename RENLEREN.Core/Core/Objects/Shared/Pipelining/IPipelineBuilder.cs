namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// Adds steps to a pipeline, in the order they run.
    /// </summary>
    public interface IPipelineBuilder
    {
        IPipelineBuilder UseTask<TTask>()
            where TTask : class;

        /// <summary>
        /// The arguments go to the task's constructor (after next, for a convention-based task).
        /// </summary>
        IPipelineBuilder UseTask<TTask>(params object[] args)
            where TTask : class;
    }
}
