namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia
{
    /// <summary>
    /// Holds Zenvia settings that apply to a single message.
    /// </summary>
    public class ZenviaMessageSettings
    {
        /// <summary>
        /// Determina a estratégia de codificação do texto do SMS
        /// </summary>
        public string SMSEncodingStrategy { get; set; }
    }
}
