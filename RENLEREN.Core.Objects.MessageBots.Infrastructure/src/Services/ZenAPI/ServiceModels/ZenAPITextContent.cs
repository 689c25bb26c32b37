/*
 * Text item of an outgoing message. The text must be non-blank, and EncodingStrategy stays null
 * unless ConfigureSMS sets it.
 */
using RENLEREN;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    public class ZenAPITextContent : IZenAPIContent {

        public ZenAPITextContent(string text) {
            Guard.Argument(text, nameof(text)).Against.NullOrWhiteSpace();
            this.Text = text;
        }

        public string Type => "text";

        public string Text { get; }

        public string EncodingStrategy { get; private set; }

        /// <summary>
        /// ZenAPIClient calls this only for a plain-text body sent on the SMS channel.
        /// </summary>
        public void ConfigureSMS(string encodingStrategy) {
            this.EncodingStrategy = encodingStrategy;
        }

        public override string ToString() {
            return this.Text;
        }

    }

}
