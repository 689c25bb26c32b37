/*
 * Value object that points a message at one external file by URL and name, along with its data
 * source and MIME type string.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared.ObjectModels.DataSources;

namespace RENLEREN.Core.Objects.MessageBots.ObjectModels
{
    public class MessageBotExternalFile : ValueObject 
    {
        public DataSource DataSource { get; set; }

        public string Url { get; set; }
        public string Name { get; set; }

        public string MimeType { get; set; }

        public override string ToString()
        {
            return Url;
        }

        /// <summary>
        /// Yields DataSource, Url and Name, in that order, as the atomic values.
        /// </summary>
        protected override IEnumerable<object> GetAtomicValues()
        {
            yield return DataSource;
            yield return Url;
            yield return Name;
        }
    }
}
