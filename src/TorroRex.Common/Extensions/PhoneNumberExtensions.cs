/*
 * Strips the 966 country code and leading zeros to get national digits, then rebuilds or validates
 * numbers from them.
 */
using System.Text.RegularExpressions;

namespace TorroRex.Common.Extensions
{
    public static class PhoneNumberExtensions
    {
        private const string SaudiCountryCode = "966";

        // "+966512345678", "00966512345678", "966512345678" and "0512345678" all become "512345678".
        public static string RemoveCountryCode(this string phoneNumber)
        {
            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                return phoneNumber;
            }

            var number = phoneNumber.Trim().TrimStart('+');
            // Checked before "966" so the "00" prefix is removed with the code: five characters.
            if (number.StartsWith("00" + SaudiCountryCode))
            {
                number = number.Substring(5);
            }
            else if (number.StartsWith(SaudiCountryCode))
            {
                number = number.Substring(3);
            }
            // Zeros left after the code also go: "9660512345678" gives "512345678".
            return number.TrimStart('0');
        }

        public static string ToSaudiNumber(this string phoneNumber)
        {
            // Null input gives just "966", since null passes through RemoveCountryCode;
            // ToSaudiNationalNumber returns null instead.
            return SaudiCountryCode + phoneNumber.RemoveCountryCode();
        }

        public static string ToSaudiNationalNumber(this string phoneNumber)
        {
            return phoneNumber == null ? null : SaudiCountryCode + phoneNumber.RemoveCountryCode();
        }

        public static bool IsValidPhoneNumber(this string phoneNumber)
        {
            // Passes only 5 followed by eight digits after stripping, e.g. "+966512345678" passes,
            // "966412345678" doesn't.
            return phoneNumber != null && Regex.IsMatch(phoneNumber.RemoveCountryCode(), @"^5\d{8}$");
        }
    }
}
