using System.Globalization;

namespace TorroRex.Common.Extensions
{
    public static class PriceExtensions
    {
        private const decimal VAT_PERCENTAGE = 15m;

        // The BSS keeps amounts in its own unit: the price times the configured factor.
        public static long ConvertToHuaweiPrice(this decimal price, string factor)
        {
            return (long)(price * decimal.Parse(factor, CultureInfo.InvariantCulture));
        }

        // Back from the BSS unit: the amount divided by the configured factor.
        public static decimal ConvertHuaweiPrice(this decimal amount, string factor)
        {
            return amount / decimal.Parse(factor, CultureInfo.InvariantCulture);
        }

        public static decimal ApplyDiscount(this decimal price, decimal percentage)
        {
            return price - price * percentage / 100m;
        }

        public static decimal ApplyVAT(this decimal price, string vatPercentage)
        {
            return price + price * decimal.Parse(vatPercentage, CultureInfo.InvariantCulture) / 100m;
        }

        // The VAT part of an amount that includes VAT.
        public static decimal getVAT(this decimal amount)
        {
            return amount * VAT_PERCENTAGE / (100m + VAT_PERCENTAGE);
        }

        // The part of an amount that includes VAT without its VAT.
        public static decimal GetAmountBeforeVAT(this decimal amount)
        {
            return amount - amount.getVAT();
        }

        // The VAT to add on an amount without VAT.
        public static decimal getAmountVAT(this decimal amount)
        {
            return amount * VAT_PERCENTAGE / 100m;
        }
    }
}
