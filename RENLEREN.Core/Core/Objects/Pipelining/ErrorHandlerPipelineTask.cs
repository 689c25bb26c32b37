using RENLEREN.Core.Objects.Shared.Pipelining;

namespace RENLEREN.Core.Objects.Pipelining
{
    /// <summary>
    /// Logs a failure of the later steps through the context's scoped logger and rethrows it to the caller.
    /// </summary>
    public class ErrorHandlerPipelineTask : PipelineTask<ObjectContext>
    {
        public override async Task InvokeAsync(ObjectContext context, PipelineTaskInvokeDelegate next)
        {
            try
            {
                await next(context);
            }
            catch (Exception ex)
            {
                using (var item = context.ScopedLogger.StartItem<ErrorHandlerPipelineTask>("Falha na execução"))
                {
                    item.SetError(ex);
                }

                throw;
            }
        }
    }
}
