/*
 * Immutable description of an attachment for a message: a URI and a MIME type, both guarded
 * against null, and an optional file name. Because it is a struct, its default value leaves all
 * three unset.
 */
using RENLEREN.Core.Objects.Shared.Media;
using System;

namespace RENLEREN.Core.Objects.MessageBots.Services
{
  public struct MessageAttachmentPrototype
  {
    public MessageAttachmentPrototype(Uri uri, MimeType mimeType, string fileName)
    {
      Guard.Argument(uri, nameof(uri)).Against.Null();
      Guard.Argument(mimeType, nameof(mimeType)).Against.Null();

      Uri = uri;
      MimeType = mimeType;
      FileName = fileName;
    }

    public Uri Uri { get; }

    public MimeType MimeType { get; }

    public string FileName { get; }
  }
}
