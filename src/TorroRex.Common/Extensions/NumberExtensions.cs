using System;

namespace TorroRex.Common.Extensions
{
    public static class NumberExtensions
    {
        public static string ToStringWithLeadingZeroes(this int value, int length)
        {
            return value.ToString().PadLeft(length, '0');
        }

        public static decimal ApplyDiscount(this decimal price, decimal discountPercentage)
        {
            return price - price * discountPercentage / 100;
        }

        public static bool IsValidLatitude(this decimal latitude)
        {
            return latitude >= -90 && latitude <= 90;
        }

        public static bool IsValidLongitude(this decimal longitude)
        {
            return longitude >= -180 && longitude <= 180;
        }

        public static string ToHexString(this byte[] bytes)
        {
            return Convert.ToHexString(bytes);
        }

        public static ulong ToUInt64UnixTimeStamp(this DateTime dateTime)
        {
            return (ulong)new DateTimeOffset(DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
        }
    }
}
