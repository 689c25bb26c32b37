namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// Runs the rest of a pipeline for a context.
    /// </summary>
    public delegate Task PipelineTaskInvokeDelegate(ObjectContext context);
}
