/*
 * Message content for a geographic point given by latitude and longitude, with an optional place
 * name and address. It is tagged "location" and carries its own MIME type constant.
 */
namespace RENLEREN.Core.Objects.MessageBots.Contents
{
    public class MessageContentLocation : IMessageContent
    {
        public const string MimeType = "application/vnd.renleren.messagebot.contents.location+json";

        protected MessageContentLocation()
        {
        }

        public MessageContentLocation(double lat, double lng, string name = null, string address = null)
        {
            this.Lat = lat;
            this.Lng = lng;
            this.Name = name;
            this.Address = address;
        }

        public string Type => "location";
        public double Lat { get; private set; }
        public double Lng { get; private set; }
        public string Name { get; private set; }
        public string Address { get; private set; }

        public override string ToString()
        {
            // Prefers the name, then the address, then the raw coordinates; e.g. no name, no
            // address, Lat 1.5 and Lng 2.5 give "1.5, 2.5", with decimals formatted by the current
            // culture.
            if (string.IsNullOrEmpty(this.Name))
                if (string.IsNullOrEmpty(this.Address))
                    return $"{this.Lat}, {this.Lng}";
                else
                    return this.Address;
            else
                return this.Name;
        }
    }
}
