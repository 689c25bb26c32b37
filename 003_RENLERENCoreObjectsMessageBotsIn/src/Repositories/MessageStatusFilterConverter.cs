namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Repositories
{
    using RENLEREN.Core.Objects.MessageBots.Models.Messages;
    using System.Collections.Generic;

    internal static class MessageStatusFilterConverter
    {
        /// <summary>
        /// Turns a flag set into the status codes used in a query, e.g. Sent|Error gives [2, 9].
        /// </summary>
        public static short[] ToArray(MessageStatusFilter status)
        {
            var array = new List<short>();

            // HasFlag on a zero flag value is always true, so if Pending is 0 every filter would
            // include it.
            if (status.HasFlag(MessageStatusFilter.Pending))
            {
                array.Add(MessageStatusConverter.ToInt16(MessageStatus.Pending));
            }
            if (status.HasFlag(MessageStatusFilter.Sending))
            {
                array.Add(MessageStatusConverter.ToInt16(MessageStatus.Sending));
            }
            if (status.HasFlag(MessageStatusFilter.Sent))
            {
                array.Add(MessageStatusConverter.ToInt16(MessageStatus.Sent));
            }
            if (status.HasFlag(MessageStatusFilter.Deleted))
            {
                array.Add(MessageStatusConverter.ToInt16(MessageStatus.Deleted));
            }
            if (status.HasFlag(MessageStatusFilter.Error))
            {
                array.Add(MessageStatusConverter.ToInt16(MessageStatus.Error));
            }

            // An empty filter gives an empty array.
            return array.ToArray();
        }
    }
}
