using System;
using System.Globalization;
using System.Text;

namespace Melvator.Util
{
    /// <summary>
    /// Game clock in Unix seconds. Init takes the server's time, so every later reading follows the
    /// server even when the device's clock is off.
    /// </summary>
    public static class Timer
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Server time minus device time, in seconds.
        /// </summary>
        static long offset = 0;

        public static void Init(long serverTime)
        {
            offset = serverTime - ToTimestamp(DateTime.UtcNow);
        }

        public static long GetTimestamp()
        {
            return ToTimestamp(DateTime.UtcNow) + offset;
        }

        public static DateTime UtcNow()
        {
            return DateTime.UtcNow.AddSeconds(offset);
        }

        public static DateTime LocalNow()
        {
            return UtcNow().ToLocalTime();
        }

        public static long ToTimestamp(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalSeconds;
        }

        public static long GetTimestampFromUtcDateTime(DateTime utc)
        {
            return ToTimestamp(DateTime.SpecifyKind(utc, DateTimeKind.Utc));
        }

        public static long GetTimestampFromLocalDateTime(DateTime local)
        {
            return ToTimestamp(DateTime.SpecifyKind(local, DateTimeKind.Local));
        }

        public static DateTime ToDateTimeLocal(long timestamp)
        {
            return Epoch.AddSeconds(timestamp).ToLocalTime();
        }

        public static TimeSpan ToSpanTime(long seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Parses a date of the master data or the server (UTC unless it names its zone) to a timestamp.
        /// </summary>
        public static long ParseQltDateString(string date)
        {
            return ToTimestamp(DateTime.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal));
        }

        /// <summary>
        /// Local calendar days since 1970-01-01.
        /// </summary>
        public static int GetDayCount(long timestamp)
        {
            return (int)(ToDateTimeLocal(timestamp).Date - new DateTime(1970, 1, 1)).TotalDays;
        }

        /// <summary>
        /// A week id counts weeks since 1970-01-01; shown as the date of the week's first day.
        /// </summary>
        public static string WeeklyIdToString(int weekId)
        {
            var day = new DateTime(1970, 1, 1).AddDays(weekId * 7L);
            return L.Format("YYMMDD", day.Year, day.Month, day.Day);
        }

        /// <summary>
        /// Remaining or elapsed seconds as text: the two largest units ("1d 2h", "5m 3s"), or with
        /// largestTwoOnly false every unit from the largest down to minutes, and seconds too when
        /// withSeconds is set.
        /// </summary>
        public static string ToString(long seconds, bool largestTwoOnly = true, bool withSeconds = false)
        {
            if (seconds < 0)
            {
                seconds = 0;
            }
            long[] values = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
            string[] keys = { "Time.Day", "Time.Hour", "Time.Min", "Time.Sec" };

            int first = 0;
            while (first < values.Length - 1 && values[first] == 0)
            {
                first++;
            }
            int last = largestTwoOnly ? Math.Min(first + 1, values.Length - 1) : (withSeconds ? values.Length - 1 : Math.Max(first, values.Length - 2));

            var sb = new StringBuilder();
            for (int i = first; i <= last; i++)
            {
                if (largestTwoOnly && i > first && values[i] == 0)
                {
                    continue;
                }
                if (sb.Length > 0)
                {
                    sb.Append(' ');
                }
                sb.Append(values[i]).Append(L.Get(keys[i], true));
            }
            return sb.ToString();
        }
    }
}
