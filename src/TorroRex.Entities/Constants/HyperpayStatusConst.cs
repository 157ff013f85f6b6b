/*
 * Maps a payment result code to a PaymentStatus through a string extension method, and names
 * several result codes as constants.
 */
using System.Text.RegularExpressions;
using TorroRex.Entities.API.Models.HyperPayModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Constants
{
    public static class HyperpayStatusConst
    {
        public const string INSUFFICIENT_FUNDS = "800.100.203";
        public const string EXCEEDED_MAX_NO_TRANSACTIONS = "800.120.101";
        public const string TRANSACTION_NOT_FOUND = "700.400.580";
        public const string BIN_BLACKLISTED = "800.300.401";
        public const string INVALID_BRAND = "600.200.500";

        // HyperPay result codes: successful, successful after review, pending; every other code is a rejection.
        public static PaymentStatus GetHyperPayStatus(this string code)
        {
            // A null code returns Pending before Regex.IsMatch runs, since IsMatch throws
            // ArgumentNullException on null input.
            if (code == null)
            {
                return PaymentStatus.Pending;
            }
            // Runs before IsPending, so a matching code is Paid whatever IsPending says. For
            // example, INSUFFICIENT_FUNDS begins with 800 and matches neither pattern, so its
            // result rests on IsPending.
            if (Regex.IsMatch(code, @"^(000\.000\.|000\.100\.1|000\.[36]|000\.400\.[1][12]0)") || Regex.IsMatch(code, @"^(000\.400\.0[^3]|000\.400\.100)"))
            {
                return PaymentStatus.Paid;
            }
            if (HyperPayStatus.IsPending(code))
            {
                return PaymentStatus.Pending;
            }
            return PaymentStatus.Failed;
        }
    }
}
