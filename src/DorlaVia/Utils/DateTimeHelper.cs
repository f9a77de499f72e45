/*
 * Turns a number of seconds into the short countdown texts the menus show: the two highest units
 * ("2d 5h", "3h 12m", "4m 05s", "9s") or every unit that is not zero ("1h 30m").
 */
using System;
using System.Text;

namespace DorlaVia.Utils
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The two highest non-zero units, the lower one padded to two digits. Partial seconds count
        /// as a whole second and negative times as zero, so a running countdown never shows 0s.
        /// </summary>
        public static string TimeToStringHighest2(double seconds)
        {
            long total = ToWholeSeconds(seconds);
            long days = total / 86400;
            long hours = (total % 86400) / 3600;
            long minutes = (total % 3600) / 60;
            long secs = total % 60;

            if (days > 0)
                return string.Format("{0}d {1:00}h", days, hours);
            if (hours > 0)
                return string.Format("{0}h {1:00}m", hours, minutes);
            if (minutes > 0)
                return string.Format("{0}m {1:00}s", minutes, secs);
            return string.Format("{0}s", secs);
        }

        /// <summary>
        /// Every unit that is not zero, e.g. 5400 gives "1h 30m" and 7200 gives "2h"; zero gives
        /// "0s".
        /// </summary>
        public static string TimeToStringReduct(double seconds)
        {
            long total = ToWholeSeconds(seconds);
            long[] values = { total / 86400, (total % 86400) / 3600, (total % 3600) / 60, total % 60 };
            string[] units = { "d", "h", "m", "s" };

            var builder = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] == 0)
                    continue;
                if (builder.Length > 0)
                    builder.Append(' ');
                builder.Append(values[i]).Append(units[i]);
            }
            return builder.Length > 0 ? builder.ToString() : "0s";
        }

        private static long ToWholeSeconds(double seconds)
        {
            if (double.IsNaN(seconds) || seconds <= 0)
                return 0;
            return (long)Math.Ceiling(seconds);
        }
    }
}
