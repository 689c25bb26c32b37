using System.Linq;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    /// <summary>
    /// Result of one send through the ZenAPI client. The dispatcher stores only Id, as the
    /// message's provider id.
    /// </summary>
    public class ZenviaMessageResult
    {
        public ZenviaMessageResult(string id, string from, string to, string direction, string channel, string timestamp)
        {
            this.Id = id;
            this.From = from;
            this.To = to;
            this.Direction = direction;
            this.Channel = channel;
            this.Timestamp = timestamp;
        }

        /// <summary>
        /// Identificação da mensagem gerado pela Zenvia
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Endereço do remetente da mensagem
        /// </summary>
        public string From { get; private set; }

        /// <summary>
        /// O endereço do destinatário da mensagem
        /// </summary>
        public string To { get; private set; }

        /// <summary>
        /// Direção da mensagem
        /// </summary>
        public string Direction { get; private set; }

        /// <summary>
        /// Canal de comunicação
        /// </summary>
        public string Channel { get; private set; }

        /// <summary>
        /// Data / Hora do envio da mensagem
        /// </summary>
        public string Timestamp { get; private set; }
    }
}
