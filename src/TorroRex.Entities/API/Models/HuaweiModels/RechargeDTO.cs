using System.Collections.Generic;
using System.Globalization;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class RechargeDTO
    {
        public decimal OldBalance { get; set; }
        public decimal NewBalance { get; set; }
        public string BalanceType { get; set; }
        public decimal OldBalanceAmt => OldBalance;
        public decimal NewBalanceAmt => NewBalance;

        // The BSS answers in its own unit; the decimal factor of the settings turns it back into SAR.
        public RechargeDTO(decimal oldBalance, decimal newBalance, Dictionary<SettingsType, string> settings, string balanceType)
        {
            decimal factor = decimal.Parse(settings[SettingsType.DecimalFactor], CultureInfo.InvariantCulture);
            OldBalance = oldBalance / factor;
            NewBalance = newBalance / factor;
            BalanceType = balanceType;
        }
    }
}
