/*
 * Converts between DateTime and Unix-epoch millisecond timestamps, and gives the local UTC offset
 * in milliseconds.
 */
using System;

namespace Melrirel.Net.Support
{
    public class Time
    {
        public static long GetUtcTimeStamp()
        {
            TimeSpan unixTime = DateTime.UtcNow - new DateTime(1970, 1, 1);
            return (long)unixTime.TotalMilliseconds;
        }

        public static int GetLocalTimeOffset()
        {
            TimeSpan ts = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
            // The offset is truncated to whole seconds before scaling, e.g. UTC+9 gives 32400 *
            // 1000 = 32400000.
            return (int)ts.TotalSeconds * 1000;
        }

        public static DateTime GetDateTime(long timestamp, int offset = 0)
        {
            DateTime unixStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return unixStamp.AddMilliseconds(timestamp + offset);
        }

        public static DateTime GetLocalDateTime(long timestamp)
        {
            DateTime unixStamp = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return unixStamp.AddMilliseconds(timestamp).ToLocalTime();
        }

        public static long GetTimeGap() // 30일 , millisecong
        {
            // 30 days in milliseconds, 2592000000, which exceeds int range, so the 30L makes it a
            // long.
            return 30L * 24 * 60 * 60 * 1000;
        }
    }
}
