/*
 * Its constructor registers the exchange logger as a transient service, so creating the object is
 * the whole registration, and Services returns the same collection.
 */
using Microsoft.Extensions.DependencyInjection;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Diagnostics;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Configuration.Diagnostics
{
    internal class DiagnosticsModule
    {
        public DiagnosticsModule(IServiceCollection services)
        {
            Services = services;

            Services.AddTransient<IExchangeLogger, ExchangeLogger>();
        }

        public IServiceCollection Services { get; }
    }
}
