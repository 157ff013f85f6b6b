namespace TorroRex.Common.Extensions
{
    public static class PhoneNumberExtensions
    {
        // Saudi numbers without the country code: +966 5XXXXXXXX / 00966… / 966… → 5XXXXXXXX.
        public static string RemoveCountryCode(this string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
            {
                return phoneNumber;
            }
            string number = phoneNumber.Trim().Replace(" ", "");
            foreach (string prefix in new[] { "+966", "00966", "966" })
            {
                if (number.StartsWith(prefix))
                {
                    return number.Substring(prefix.Length);
                }
            }
            return number.StartsWith("0") ? number.Substring(1) : number;
        }

        // The number in its national form with the Saudi country code: 9665XXXXXXXX.
        public static string ToSaudiNationalNumber(this string phoneNumber)
        {
            return "966" + phoneNumber.RemoveCountryCode();
        }
    }
}
