/*
 * Resolves the zone once, when the class is first used, and converts UTC values into it.
 */
using System;

namespace TorroRex.Common.Helpers
{
    // Saudi Arabia time (UTC+3, no daylight saving).
    public static class TimeZoneHelper
    {
        private static readonly TimeZoneInfo ArabTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Asia/Riyadh");

        public static TimeZoneInfo GetARTimeZone()
        {
            return ArabTimeZone;
        }

        public static DateTime ToARTimeZone(this DateTime utc)
        {
            // SpecifyKind relabels the value as UTC without shifting it. Local or Unspecified
            // input is therefore taken as already UTC; ConvertTimeFromUtc would otherwise reject
            // Local values.
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Utc), ArabTimeZone);
        }
    }
}
