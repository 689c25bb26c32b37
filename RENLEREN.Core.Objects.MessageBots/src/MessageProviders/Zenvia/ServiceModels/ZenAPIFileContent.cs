/*
 * A file content item whose Type defaults to "file". The empty constructor leaves the other fields
 * null.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels
{
    public class ZenAPIFileContent : IZenviaContent
    {
        public ZenAPIFileContent()
        {
        }

        public ZenAPIFileContent(string fileUrl, string fileMimeType, string fileCaption, string fileName)
        {
            // Only fileUrl is guarded, against null or whitespace. The MIME type, caption and name
            // may be null.
            Guard.Argument(fileUrl, nameof(fileUrl)).Against.NullOrWhiteSpace();

            FileUrl = fileUrl;
            FileMimeType = fileMimeType;
            FileCaption = fileCaption;
            FileName = fileName;
        }

        public string Type { get; set; } = "file";

        public string FileUrl { get; set; }

        public string FileMimeType { get; set; }

        public string FileCaption { get; set; }

        public string FileName { get; set; }
    }
}
