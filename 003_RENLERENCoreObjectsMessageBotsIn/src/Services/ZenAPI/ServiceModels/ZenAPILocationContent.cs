namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    /// <summary>
    /// Location item in a message post; Type is written as "location".
    /// </summary>
    internal class ZenAPILocationContent : IZenAPIContent {

        public ZenAPILocationContent(double latitude, double longitude, string name = null, string address = null) {
            this.Latitude = latitude;
            this.Longitude = longitude;
            this.Name = name;
            this.Address = address;
        }

        public string Type => "location";

        public double Latitude { get; }
        public double Longitude { get; }
        public string Name { get; }
        public string Address { get; }
        /// <summary>
        /// Never assigned here, so it stays null.
        /// </summary>
        public string Url { get; }

        public override string ToString() {
            // Formatting follows the current culture, so a decimal comma can appear.
            return $"{Latitude}, {Longitude}";
        }

    }

}
