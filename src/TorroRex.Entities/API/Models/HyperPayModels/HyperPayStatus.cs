/*
 * Classifies result code strings: a success constant, a pending check by leading pattern, and a
 * success check that also accepts pending codes.
 */
using System.Text.RegularExpressions;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HyperPayModels
{
    public static class HyperPayStatus
    {
        public const string Success = "000.000.000";

        public static bool IsPending(string code)
        {
            // The pattern is anchored only at the start, so any code beginning with 000.200,
            // 800.400.5 or 100.400.500 counts as pending whatever follows it.
            return code != null && Regex.IsMatch(code, @"^(000\.200|800\.400\.5|100\.400\.500)");
        }

        public static bool IsSuccess(string code)
        {
            // A code counts as success when GetHyperPayStatus maps it to Paid or when it is
            // pending, and null is never a success.
            return code != null && (code.GetHyperPayStatus() == PaymentStatus.Paid || IsPending(code));
        }
    }
}
