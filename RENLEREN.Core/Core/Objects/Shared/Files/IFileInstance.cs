using RENLEREN.Core.Objects.Shared.Media;

namespace RENLEREN.Core.Objects.Shared.Files
{
    /// <summary>
    /// A named file with a MIME type whose content is read through a new stream per call.
    /// </summary>
    public interface IFileInstance
    {
        MimeType MimeType { get; }

        string Name { get; }

        /// <summary>
        /// A new stream over the content, owned by the caller; may be null when the content is gone.
        /// </summary>
        Stream CreateStream();
    }
}
