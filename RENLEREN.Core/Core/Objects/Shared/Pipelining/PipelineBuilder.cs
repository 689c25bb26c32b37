using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace RENLEREN.Core.Objects.Shared.Pipelining
{
    /// <summary>
    /// Builds a pipeline of PipelineTask&lt;ObjectContext&gt; steps (taken from the services, or created with their
    /// dependencies) and of convention-based steps (ctor(next, args…) plus Task Invoke(ObjectContext)).
    /// </summary>
    public class PipelineBuilder : IPipelineBuilder
    {
        private readonly IServiceProvider services;
        private readonly List<Func<PipelineTaskInvokeDelegate, PipelineTaskInvokeDelegate>> components = new List<Func<PipelineTaskInvokeDelegate, PipelineTaskInvokeDelegate>>();

        public PipelineBuilder(IServiceProvider services)
        {
            Guard.Argument(services, nameof(services)).Against.Null();

            this.services = services;
        }

        public IPipelineBuilder UseTask<TTask>()
            where TTask : class
        {
            return this.UseTask<TTask>(Array.Empty<object>());
        }

        public IPipelineBuilder UseTask<TTask>(params object[] args)
            where TTask : class
        {
            var type = typeof(TTask);
            args ??= Array.Empty<object>();

            if (typeof(PipelineTask<ObjectContext>).IsAssignableFrom(type))
            {
                // The task is created on each run, so its dependencies are fresh for every run.
                this.components.Add(next => context =>
                {
                    var task = (args.Length == 0 ? this.services.GetService(type) : null)
                        ?? ActivatorUtilities.CreateInstance(this.services, type, args);
                    return ((PipelineTask<ObjectContext>)task).InvokeAsync(context, next);
                });
            }
            else
            {
                var invoke = type.GetMethod("Invoke", BindingFlags.Public | BindingFlags.Instance, new[] { typeof(ObjectContext) });
                if (invoke == null || invoke.ReturnType != typeof(Task))
                    throw new InvalidOperationException($"{type.FullName} is neither a PipelineTask<ObjectContext> nor has a public Task Invoke(ObjectContext) method.");

                this.components.Add(next =>
                {
                    var instance = ActivatorUtilities.CreateInstance(this.services, type, new object[] { next }.Concat(args).ToArray());
                    return (PipelineTaskInvokeDelegate)invoke.CreateDelegate(typeof(PipelineTaskInvokeDelegate), instance);
                });
            }

            return this;
        }

        /// <summary>
        /// Chains the steps in the order they were added; after the last one comes a completed task.
        /// </summary>
        public PipelineTaskInvokeDelegate Build()
        {
            PipelineTaskInvokeDelegate pipeline = context => Task.CompletedTask;

            for (var i = this.components.Count - 1; i >= 0; i--)
                pipeline = this.components[i](pipeline);

            return pipeline;
        }
    }
}
