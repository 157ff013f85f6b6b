/*
 * Turns a voucher recharge response into a top-up amount and the old and new balances, dividing
 * each raw value by the decimal factor read from settings.
 */
using System.Collections.Generic;
using System.Globalization;
using TorroRex.Entities.Database.Models.RechargeServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeVoucherDTO
    {
        public decimal TopupAmount { get; set; }
        public decimal OldBalance { get; set; }
        public decimal NewBalance { get; set; }

        public RechargeVoucherDTO(RechargeByVoucherRspMsg response, Dictionary<SettingsType, string> settings)
        {
            // Parsed with the invariant culture, so "100" reads the same on any machine. A missing
            // key throws KeyNotFoundException, non-numeric text throws FormatException, and a
            // factor of 0 makes the divisions below throw DivideByZeroException.
            decimal factor = decimal.Parse(settings[SettingsType.DecimalFactor], CultureInfo.InvariantCulture);
            // A null response or null balance info counts as 0, so with a factor of 100 a face
            // value of 5000 gives 50 and a missing value gives 0.
            TopupAmount = (response?.FaceValue ?? 0) / factor;
            OldBalance = (response?.BalanceInfo?.OldBalanceAmt ?? 0) / factor;
            NewBalance = (response?.BalanceInfo?.NewBalanceAmt ?? 0) / factor;
        }
    }
}
