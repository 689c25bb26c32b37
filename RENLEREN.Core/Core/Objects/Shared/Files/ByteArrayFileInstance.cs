using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.Shared.Files
{
    /// <summary>
    /// A file held in memory as a byte array; the name may be null (a mail part without a file name).
    /// </summary>
    public class ByteArrayFileInstance : IFileInstance
    {
        private readonly byte[] content;

        public ByteArrayFileInstance(byte[] content, string fileName, MimeType mimeType)
        {
            Guard.Argument(content, nameof(content)).Against.Null();
            Guard.Argument(mimeType, nameof(mimeType)).Against.Null();

            this.content = content;
            this.Name = fileName;
            this.MimeType = mimeType;
        }

        public MimeType MimeType { get; }

        public string Name { get; }

        public Stream CreateStream()
        {
            return new MemoryStream(this.content, writable: false);
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
