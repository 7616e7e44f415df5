using System;

namespace Caltalia.Core.Helpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// The same clock time marked as UTC: 10 March 00:00 stays 10 March 00:00, only the Kind
        /// changes, so the day boundaries of a query stay where the caller put them.
        /// </summary>
        public static DateTime ToUtcKind(this DateTime dateTime)
        {
            return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
        }
    }
}
