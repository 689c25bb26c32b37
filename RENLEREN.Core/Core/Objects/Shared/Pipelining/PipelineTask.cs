namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// A step of a pipeline; it does its work and calls next to run the steps after it.
    /// </summary>
    public abstract class PipelineTask<TContext>
        where TContext : ObjectContext
    {
        public abstract Task InvokeAsync(TContext context, PipelineTaskInvokeDelegate next);
    }
}
