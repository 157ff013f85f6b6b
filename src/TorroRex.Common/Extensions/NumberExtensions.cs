/*
 * Small numeric helpers: zero padding, coordinate range checks and Unix seconds.
 */
using System;

namespace TorroRex.Common.Extensions
{
    public static class NumberExtensions
    {
        public static string ToStringWithLeadingZeroes(this int value, int length)
        {
            // Longer values are kept whole: 1234 with length 2 stays "1234".
            return value.ToString().PadLeft(length, '0');
        }


        public static bool IsValidLatitude(this decimal latitude)
        {
            return latitude >= -90 && latitude <= 90;
        }

        public static bool IsValidLongitude(this decimal longitude)
        {
            return longitude >= -180 && longitude <= 180;
        }


        public static ulong ToUInt64UnixTimeStamp(this DateTime dateTime)
        {
            // The value is relabelled as UTC, not converted, so a Local time is read as if it were
            // UTC.
            return (ulong)new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
        }
    }
}
