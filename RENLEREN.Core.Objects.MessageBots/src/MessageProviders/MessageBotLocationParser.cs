/*
 * Formats a place as three text lines: a "Local:" line with the name, an "Endereço:" line with the
 * address, and a Google Maps link built from the coordinates. The static ParseLocation forwards to
 * one shared instance held in Instance.
 */
using System.Globalization;
using System.Text;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders
{
    internal class MessageBotLocationParser
    {
        internal static string ParseLocation(string name, string address, double latitude, double longitude)
        {
            return Instance.Parse(name, address, latitude, longitude);
        }

        internal string Parse(string name, string address, double latitude, double longitude)
        {
            var locationBuilder = new StringBuilder();
            locationBuilder.AppendLine("Local: " + name);
            locationBuilder.AppendLine("Endereço: " + address);
            // Invariant culture keeps "." as the decimal separator, so 12.5 and -3.25 give
            // "?ll=12.5,-3.25" whatever the thread culture.
            locationBuilder.AppendLine("https://maps.google.com/?ll=" + latitude.ToString(CultureInfo.InvariantCulture) + "," + longitude.ToString(CultureInfo.InvariantCulture));

            return locationBuilder.ToString();
        }

        #region [.ctor]

        private static MessageBotLocationParser Instance = new MessageBotLocationParser();

        #endregion
    }
}
