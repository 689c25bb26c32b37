/*
 * Mutable collector for the parts of a MessageInfo. Callers fill it in piece by piece, and Build
 * turns it into a MessageInfo.
 */
using RENLEREN.Core.Objects.Shared.Media;
using System.Collections.Generic;
namespace RENLEREN.Core.Objects.MessageBots.Common {
	internal class MessageInfoBuilder {
		/// <summary>
		/// The three address lists and Attachments are created with the builder and have no
		/// setters, so callers add to them rather than assign them.
		/// </summary>
		public List<MessageInfoAddress> Recipients { get; } = new List<MessageInfoAddress>();
		public List<MessageInfoAddress> Cc { get; } = new List<MessageInfoAddress>();
		public List<MessageInfoAddress> Bcc { get; }  = new List<MessageInfoAddress>();
		public MessageInfoAddress Sender { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
		public MimeType BodyMimeType { get; set; }
		public string Settings { get; set; }
		public IList<MessageInfoAttachment> Attachments { get; } = new List<MessageInfoAttachment>();

		/// <summary>
		/// Passes these list instances and the current scalar values to the MessageInfo
		/// constructor. Any scalar that was never set goes as null or its default.
		/// </summary>
		public virtual MessageInfo Build() {
			return new MessageInfo(
				Sender, Recipients, Cc, Bcc, Subject,
				Body, BodyMimeType, Settings, Attachments);
		}

	}

}
