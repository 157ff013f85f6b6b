/*
 * Turns a BSS balance query response into account details: the account Id, total balance, credit
 * limit and remaining credit, with every amount divided by one conversion factor read from the
 * settings.
 */
using System.Collections.Generic;
using System.Globalization;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class AccountDetailsDTO
    {
        public string AcctId { get; set; }
        public decimal TotalAmount { get; set; }
        public bool IsHybrid { get; set; }
        public decimal? CreditLimit { get; set; }
        public decimal? TotalRemainCreditAmount { get; set; }
        public UnBilledCharge UnBilledCharges { get; set; }

        // Amounts come in the BSS unit; the settings' conversion factor turns them into SAR.
        public AccountDetailsDTO(QueryBalanceAndFreeUnitRspMsg response, Dictionary<SettingsType, string> settings, bool isHybrid, bool withCredit)
        {
            // Throws if the setting is missing or is not an invariant-culture number. A factor of
            // 0 makes the divisions below throw. Example: a factor of 100 turns a balance of 2500
            // into 25.
            decimal factor = decimal.Parse(settings[SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor], CultureInfo.InvariantCulture);
            AcctId = response?.Account?.AcctId;
            // A null response or account gives a total of 0 and a null AcctId.
            TotalAmount = (response?.Account?.TotalBalance ?? 0) / factor;
            IsHybrid = isHybrid;
            if (response?.Account?.AcctCreditAmt != null)
            {
                CreditLimit = response.Account.AcctCreditAmt.CreditLimitAmt / factor;
                TotalRemainCreditAmount = response.Account.AcctCreditAmt.TotalRemainCreditAmount / factor;
                // Only a hybrid account that is asked for with credit counts its remaining credit
                // in the total. Example: a balance of 25 plus 10 of remaining credit gives 35.
                if (withCredit && isHybrid)
                {
                    TotalAmount += TotalRemainCreditAmount.Value;
                }
            }
        }
    }
}
