/*
 * Location item of an outgoing message. ZenAPIClient fills the latitude, longitude, name and
 * address from a location body and leaves Url null.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels {

    public class ZenAPILocationContent : IZenviaContent {

        /// <summary>
        /// Leaves every property at its default: coordinates at 0 and strings null.
        /// </summary>
        public ZenAPILocationContent() {
        }

        public ZenAPILocationContent(double latitude, double longitude, string name = null, string address = null, string url = null) {
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Name = name;
            this.Address = address;
            this.Url = url;
        }

        public string Type => "location";

        public double Latitude { get; private set; }
        public double Longitude { get; private set; }
        public string Name { get; private set; }
        public string Address { get; private set; }
        public string Url { get; private set; }

        /// <summary>
        /// Shows only the coordinates, latitude first, separated by ", ".
        /// </summary>
        public override string ToString() {
            return $"{Latitude}, {Longitude}";
        }

    }

}
