using System;

namespace EncoreLite.Infrastructure
{
    public static class Utilities
    {
        private static readonly DateTime DeviceEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// This machine's current offset from UTC.
        /// </summary>
        public static TimeSpan TimeZoneOffset => TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);

        /// <summary>
        /// Converts a raw device date, seconds since 1970-01-01 UTC, to a UTC date and time.
        /// </summary>
        public static DateTime ToTherapyDate(long raw)
        {
            return DeviceEpoch.AddSeconds(raw);
        }

        public static string FormatName(string firstName, string lastName)
        {
            return string.Format("{0}, {1}", lastName, firstName);
        }
    }
}
