/*
 * Expands a MessageStatusFilter flag set into the short status codes it covers, encoding each
 * status through MessageStatusConverter so the codes match those stored for messages.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;
    using System.Collections.Generic;

    internal static class MessageStatusFilterConverter
    {
        /// <summary>
        /// Flags are tested in a fixed order and each adds at most one code, so Sent plus Read
        /// yields {2, 5}; a filter with none of the five flags set yields an empty array.
        /// </summary>
        public static short[] ToArray(MessageStatusFilter status)
        {
            var codes = new List<short>();

            // HasFlag on a zero flag value is always true, so every filter value must be a
            // non-zero bit.
            if (status.HasFlag(MessageStatusFilter.WaitingSend))
            {
                codes.Add(MessageStatusConverter.ToInt16(MessageStatus.WaitingSend));
            }
            if (status.HasFlag(MessageStatusFilter.Sent))
            {
                codes.Add(MessageStatusConverter.ToInt16(MessageStatus.Sent));
            }
            if (status.HasFlag(MessageStatusFilter.Delivered))
            {
                codes.Add(MessageStatusConverter.ToInt16(MessageStatus.Delivered));
            }
            if (status.HasFlag(MessageStatusFilter.Read))
            {
                codes.Add(MessageStatusConverter.ToInt16(MessageStatus.Read));
            }
            if (status.HasFlag(MessageStatusFilter.Error))
            {
                codes.Add(MessageStatusConverter.ToInt16(MessageStatus.Error));
            }

            return codes.ToArray();
        }
    }
}
