/*
 * Immutable, typed incoming mail connection settings: the port as a number, SSL as a flag and the
 * SSL protocols as an array.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email
{
    public class EmailIncomingSettings
    {
        /// <summary>
        /// Leaves every property at its default for derived types.
        /// </summary>
        protected EmailIncomingSettings()
        {
        }

        public EmailIncomingSettings(string protocol, string server, int port, bool ssl, string user, string pwd, string[] sslProtocols)
        {
            // Only protocol, server and user must be non-empty; port, SSL flag, password and
            // protocol list are stored as given, including a zero port or null values.
            if (string.IsNullOrEmpty(protocol) || string.IsNullOrEmpty(server) || string.IsNullOrEmpty(user))
                throw new ArgumentException("Invalid incoming e-mail settings");

            this.Protocol = protocol;
            this.Server = server;
            this.Port = port;
            this.SSL = ssl;
            this.User = user;
            this.Pwd = pwd;
            this.SslProtocols = sslProtocols;
        }

        public string Protocol { get; private set; }
        public string Server { get; private set; }
        public int Port { get; private set; }
        public bool SSL { get; private set; }
        public string User { get; private set; }
        public string Pwd { get; private set; }
        public string[] SslProtocols { get; private set; }
    }
}
