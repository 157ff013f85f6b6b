using System;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace TorroRex.Common.Extensions
{
    public static class StringExtensions
    {
        private const string SaudiCountryCode = "966";

        // "+966 5x", "00966 5x", "9665x", "05x" and "5x" all become the national "5x…" form.
        public static string RemoveCountryCode(this string phoneNumber)
        {
            if (phoneNumber == null)
            {
                return null;
            }
            var digits = new string(phoneNumber.Where(char.IsDigit).ToArray());
            if (digits.StartsWith("00" + SaudiCountryCode))
            {
                digits = digits.Substring(5);
            }
            else if (digits.StartsWith(SaudiCountryCode))
            {
                digits = digits.Substring(3);
            }
            return digits.TrimStart('0');
        }

        public static string ToSaudiNationalNumber(this string phoneNumber)
        {
            return phoneNumber == null ? null : SaudiCountryCode + phoneNumber.RemoveCountryCode();
        }

        public static bool IsValidPhoneNumber(this string phoneNumber)
        {
            return phoneNumber != null && Regex.IsMatch(phoneNumber.RemoveCountryCode(), @"^5\d{8}$");
        }

        public static bool IsValidEmail(this string email)
        {
            return !string.IsNullOrWhiteSpace(email) && MailAddress.TryCreate(email, out var address) && address.Address == email.Trim();
        }

        // At least eight characters with an upper-case letter, a lower-case letter and a digit.
        public static bool PasswordMeetsRequirements(this string password)
        {
            return password != null && password.Length >= 8 && password.Any(char.IsUpper) && password.Any(char.IsLower) && password.Any(char.IsDigit);
        }

        public static string SanitizeInput(this string input)
        {
            return input == null ? null : Regex.Replace(input, "<[^>]*>", string.Empty).Trim();
        }

        public static T StringToEnum<T>(this string value) where T : struct, Enum
        {
            return Enum.Parse<T>(value.Replace(" ", string.Empty), true);
        }

        public static byte[] ToByteArray(this string hex)
        {
            return Convert.FromHexString(hex);
        }
    }
}
