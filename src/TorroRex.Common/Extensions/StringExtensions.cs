/*
 * Independent string helpers for validating, cleaning and converting user text; they share no
 * state, and most return false or null for null input, while StringToEnum and Base64ToHex throw.
 */
using System;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace TorroRex.Common.Extensions
{
    public static class StringExtensions
    {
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
            // Strips anything from < to the next >, tags or not: "a<b>c" gives "ac", while a lone
            // "<" stays.
            return input == null ? null : Regex.Replace(input, "<[^>]*>", string.Empty).Trim();
        }

        public static T StringToEnum<T>(this string value) where T : struct, Enum
        {
            // Spaces are removed and case ignored, so "in active" gives InActive; an unknown name
            // throws ArgumentException.
            return Enum.Parse<T>(value.Replace(" ", string.Empty), true);
        }


        public static bool InterpretBool(this string value)
        {
            // Only "true" in any case, surrounding whitespace allowed, returns true.
            return bool.TryParse(value, out var result) && result;
        }

        // Letters of any script, digits, spaces and the punctuation an address or a name may hold.
        public static bool IsValidCharacters(this string value)
        {
            return !string.IsNullOrWhiteSpace(value) && Regex.IsMatch(value, @"^[\p{L}\p{M}\p{N}\s\-,.'/#()&]+$");
        }

        public static bool IsArabicText(this string text)
        {
            // One character from U+0600 to U+06FF is enough, even among Latin text.
            return !string.IsNullOrEmpty(text) && text.Any(c => c >= '\u0600' && c <= '\u06FF');
        }

        public static string Base64ToHex(this string base64)
        {
            return Convert.ToHexString(Convert.FromBase64String(base64));
        }

        // Arabic-Indic digits to the Latin ones a date parser reads.
        public static string ChangeDate(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            var chars = value.ToCharArray();
            for (var i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= '\u0660' && chars[i] <= '\u0669')
                {
                    // Each digit's offset from its block's zero: U+0663 minus U+0660 is 3, giving
                    // '3'; the next branch does the same for U+06F0 onward.
                    chars[i] = (char)('0' + (chars[i] - '\u0660'));
                }
                else if (chars[i] >= '\u06F0' && chars[i] <= '\u06F9')
                {
                    chars[i] = (char)('0' + (chars[i] - '\u06F0'));
                }
            }
            return new string(chars);
        }

        public static string ToFirstLowerCase(this string value)
        {
            // Only the first character changes, culture-independently: "UserName" gives
            // "userName".
            return string.IsNullOrEmpty(value) ? value : char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
