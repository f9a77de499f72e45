/*
 * Conversions between Unix timestamps (seconds since 1970-01-01 UTC, as the server sends them) and
 * DateTime.
 */
using System;

namespace DorlaVia.Timer.Util
{
    public static class TimerUtils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The UTC time of a Unix timestamp in seconds.
        /// </summary>
        public static DateTime DateTimeFromTimestampInSeconds(long timestamp)
        {
            return UnixEpoch.AddSeconds(timestamp);
        }

        /// <summary>
        /// The current Unix timestamp in whole seconds.
        /// </summary>
        public static int GetTimeStampUTCForNow()
        {
            return (int)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
        }
    }
}
