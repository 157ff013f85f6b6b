/*
 * Converts DateTime values to and from the compact yyyyMMddHHmmss text and to a dashed date-time
 * form for tickets. All three use the invariant culture, so the digits and separators never depend
 * on the server's locale.
 */
using System;
using System.Globalization;

namespace TorroRex.Common.Helpers
{
    public static class ConversionHelper
    {
        private const string HUAWEI_DATE_FORMAT = "yyyyMMddHHmmss";

        public static string DateTimeToHuaweiDate(DateTime date)
        {
            return date.ToString(HUAWEI_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        public static DateTime ConvertHuaweiDateToDateTime(this string date)
        {
            return DateTime.ParseExact(date, HUAWEI_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        public static string DateTimeToTroubleTicketDate(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }
}
