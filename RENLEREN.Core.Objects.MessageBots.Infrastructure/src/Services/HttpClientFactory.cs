/*
 * Builds a new HttpClient on every call to Create. It returns either a plain client or one whose
 * handler chain passes each exchange to the exchange logger. The logging chain is used only when
 * the execution context is available and has diagnostics enabled. Session id and user name are
 * copied into the handler when the client is built. Callers own each returned client and must
 * dispose it.
 */
using System;
using System.Net.Http;
using RENLEREN.Core.BuildingBlocks.Application;
using RENLEREN.Core.Objects.MessageBots.Infrastructure.Diagnostics;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services {

    class HttpClientFactory : IHttpClientFactory {

        private readonly IExecutionContextAccessor executionContextAccessor;
        private readonly IExchangeLogger exchangeLogger;

        public HttpClientFactory(
            IExecutionContextAccessor executionContextAccessor,
            IExchangeLogger exchangeLogger) {

            this.executionContextAccessor = executionContextAccessor ?? throw new ArgumentNullException(nameof(executionContextAccessor));
            this.exchangeLogger = exchangeLogger ?? throw new ArgumentNullException(nameof(exchangeLogger));
        }

        public HttpClient Create() {

            if (executionContextAccessor.IsAvailable && executionContextAccessor.DiagnosticsEnabled) {

                return new HttpClient(new ExchangeLoggerMessageHandler(new HttpClientHandler(), exchangeLogger) {
                    SessionID = executionContextAccessor.SessionId,
                    UserName = executionContextAccessor.UserName,
                });

            }

            return new HttpClient();
        }

    }

}
