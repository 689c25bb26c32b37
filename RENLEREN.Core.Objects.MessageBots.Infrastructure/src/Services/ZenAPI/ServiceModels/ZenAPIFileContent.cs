/*
 * File item of an outgoing message. ZenAPIClient builds one from each attachment, with the
 * resolved download URL, MIME type and file name.
 */
using RENLEREN;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels {

    public class ZenAPIFileContent : IZenAPIContent {

        public ZenAPIFileContent(string fileUrl, string fileMimeType = null, string fileCaption = null, string fileName = null) {

            Guard.Argument(fileUrl, nameof(fileUrl)).Against.NullOrWhiteSpace();

            this.FileUrl = fileUrl;
            this.FileMimeType = fileMimeType;
            this.FileCaption = fileCaption;
            this.FileName = fileName;

        }

        public string Type => "file";

        public string FileUrl { get; set; }

        public string FileMimeType { get; set; }

        public string FileCaption { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// Returns the most readable label that is set: the caption, then the file name, then the
        /// URL, which the constructor requires to be non-blank.
        /// </summary>
        public override string ToString() {
            return this.FileCaption ?? this.FileName ?? this.FileUrl;
        }

    }

}
