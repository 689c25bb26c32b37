/*
 * Editable outgoing mail server settings kept as strings so that placeholders fit. Protocol starts
 * as "SMTP", the only protocol the validator accepts besides placeholders.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels
{
    public class EmailOutgoing : ValueObject
    {
        public string Protocol { get; set; } = "SMTP";
        public string Server { get; set; }
        public string Port { get; set; }
        public string EnableSsl { get; set; }
        public string SslProtocols { get; set; }

        /// <summary>
        /// Yields the same five values in the same order as the incoming settings.
        /// </summary>
        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return this.Server;
            yield return this.Port;
            yield return this.Protocol;
            yield return this.EnableSsl;
            yield return this.SslProtocols;
        }

        /// <summary>
        /// Sets everything except Protocol, which keeps its "SMTP" default.
        /// </summary>
        public static EmailOutgoing CreateSMTP(string server, string port, string enableSSL, string sslProtocols)
        {
            return new EmailOutgoing()
            {
                Server = server,
                Port = port,
                EnableSsl = enableSSL,
                SslProtocols = sslProtocols,
            };
        }
    }
}
