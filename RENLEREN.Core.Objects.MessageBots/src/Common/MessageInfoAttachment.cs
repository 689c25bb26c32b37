/*
 * Immutable description of one message attachment: a file URI, its file name and its MIME type.
 * Only code inside this assembly can create one.
 */
using RENLEREN.Core.Objects.Shared.Media;
using System;
using static RENLEREN.Guard;

namespace RENLEREN.Core.Objects.MessageBots.Common {
	public class MessageInfoAttachment {

		/// <summary>
		/// The guard calls check fileUri for null and fileName for null or whitespace before any
		/// property is set; mimeType is stored without a check.
		/// </summary>
		internal MessageInfoAttachment(Uri fileUri, string fileName, MimeType mimeType) {
			Argument(fileUri, nameof(fileUri)).Against.Null();
			Argument(fileName, nameof(fileName)).Against.NullOrWhiteSpace();
			FileUri = fileUri;
			FileName = fileName;
			MimeType = mimeType;
		}

		public Uri FileUri { get; }
		public string FileName { get; }
		public MimeType MimeType { get; }

		/// <summary>
		/// Returns FileUri's text, which the constructor guard keeps from being null.
		/// </summary>
		public override string ToString() {
			return FileUri.ToString();
		}

	}

}
