/*
 * A text content item whose Type defaults to "text". Text can be set through the constructor.
 * EncodingStrategy can only be set through ConfigureSMS.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPITextContent : IZenviaContent
    {
        public ZenAPITextContent()
        {
        }

        public ZenAPITextContent(string text)
        {
            Text = text;
        }

        public string Type { get; set; } = "text";

        public string Text { get; set; }

        public string Payload { get; set; }

        public string EncodingStrategy { get; private set; }

        /// <summary>
        /// Stores the strategy string as given, with no checking. Null clears it.
        /// </summary>
        public void ConfigureSMS(string encodingStrategy)
        {
            EncodingStrategy = encodingStrategy;
        }
    }
}
