/*
 * Editable incoming mail server settings kept entirely as strings, so the port, SSL flag and
 * protocol list can hold placeholder text that the validator lets through unparsed. Protocol
 * starts as "IMAP".
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Domain.Models;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email.ObjectModels
{
    public class EmailIncoming : ValueObject
    {
        public string Protocol { get; set; } = "IMAP";
        public string Server { get; set; }
        public string Port { get; set; }
        public string EnableSsl { get; set; }
        public string SslProtocols { get; set; }

        /// <summary>
        /// Protocol is yielded third, after server and port, so its default counts among the atomic
        /// values even when the caller never sets it.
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
        /// Protocol is not set here and keeps its "IMAP" default.
        /// </summary>
        public static EmailIncoming CreateIMAP(string server, string port, string enableSSL, string sslProtocols)
        {
            return new EmailIncoming()
            {
                Server = server,
                Port = port,
                EnableSsl = enableSSL,
                SslProtocols = sslProtocols
            };
        }
    }
}
