/*
 * Converts between UNIX seconds and DateTime, counting from a UTC epoch.
 */
using System;

namespace App.Util
{
    /// <summary>
    /// UNIX時間(秒)とDateTimeの変換
    /// </summary>
    public static class DateTimeUtil
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 現在のUNIX時間
        /// </summary>
        public static long UnixNow
        {
            get { return GetUnixTime(DateTime.UtcNow); }
        }

        /// <summary>
        /// 端末の日付の0時
        /// </summary>
        public static DateTime Today
        {
            get { return DateTime.Today; }
        }

        /// <summary>
        /// UNIX時間からUTCのDateTimeを作る
        /// </summary>
        public static DateTime CreateDateTime(this long unixTime)
        {
            // AddSeconds keeps the epoch's UTC kind, so the result is UTC and callers wanting
            // local time must convert it.
            return UnixEpoch.AddSeconds(unixTime);
        }

        /// <summary>
        /// DateTimeのUNIX時間(UTC以外は端末時刻として扱う)
        /// </summary>
        public static long GetUnixTime(this DateTime dateTime)
        {
            // Local and Unspecified kinds are both converted as local time, and the cast drops
            // fractional seconds toward zero; e.g. 1.9 seconds past the epoch gives 1.
            var utc = dateTime.Kind == DateTimeKind.Utc ? dateTime : dateTime.ToUniversalTime();
            return (long)(utc - UnixEpoch).TotalSeconds;
        }
    }
}
