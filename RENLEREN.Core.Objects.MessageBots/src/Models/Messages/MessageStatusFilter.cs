/*
 * Bit flags for filtering by status, one bit per MessageStatus member in the same order, so status
 * n maps to 1 << n. For example, Error has status value 4 and flag value 0x10.
 */
using System;

namespace RENLEREN.Core.Objects.MessageBots.Models.Messages {
	[Flags]
	public enum MessageStatusFilter {
		None = 0x00000000,
		WaitingSend = 0x00000001,
		Sent = 0x00000002,
		Delivered = 0x00000004,
		Read = 0x00000008,
		Error = 0x00000010,
		/// <summary>
		/// -1 has every bit set, so All includes any combination of the flags; for comparison, Sent
		/// | Delivered is 6.
		/// </summary>
		All = -1
	}

}
