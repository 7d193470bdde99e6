using System;

namespace Encore.Utilities
{
    public static class Utility
    {
        /// <summary>
        /// Converts a UTC time to the local time of the given offset from UTC.
        /// </summary>
        public static DateTime ToLocalTime(DateTime utc, TimeSpan offset)
        {
            return DateTime.SpecifyKind(utc.Add(offset), DateTimeKind.Local);
        }
    }
}
