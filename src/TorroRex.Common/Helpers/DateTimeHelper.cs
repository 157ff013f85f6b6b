/*
 * Gives Saudi local time now by converting UtcNow through TimeZoneHelper.
 */
using System;

namespace TorroRex.Common.Helpers
{
    public static class DateTimeHelper
    {
        public static DateTime SaudiNow => TimeZoneHelper.ToARTimeZone(DateTime.UtcNow);
    }
}
