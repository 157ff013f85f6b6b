/*
 * Builds an unbilled-charge summary for one plan, dividing the account credit limit and the
 * unbilled amount by a conversion factor read from settings.
 */
using System.Collections.Generic;
using System.Globalization;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.AccountServices;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class UnBilledCharge
    {
        public string PlanName { get; set; }
        public int PlanId { get; set; }
        public string NextBillDate { get; set; }
        public decimal? CreditLimit { get; set; }
        public decimal UnbilledAmount { get; set; }
        public decimal UsedBalance { get; set; }

        public UnBilledCharge(QueryBalanceAndFreeUnitRspMsg response, string planName, int planId, string nextBillDate, Dictionary<SettingsType, string> settings, PrimaryPlan primaryPlan, decimal unbilledAmount)
        {
            // Parsed with the invariant culture. A missing key or non-numeric text throws before
            // any field is set, and a factor of 0 makes a division below throw.
            decimal factor = decimal.Parse(settings[SettingsType.Huawei_Sar_To_Huawei_Point_Conversion_Factor], CultureInfo.InvariantCulture);
            PlanName = planName;
            PlanId = planId;
            NextBillDate = nextBillDate;
            // The account credit limit from the response wins, divided by the factor, so with a
            // factor of 100 a limit of 50000 gives 500. Without it, the plan's own CreditLimit is
            // used unscaled, or null if primaryPlan is null.
            CreditLimit = response?.Account?.AcctCreditAmt != null ? response.Account.AcctCreditAmt.CreditLimitAmt / factor : primaryPlan?.CreditLimit;
            UnbilledAmount = unbilledAmount / factor;
        }
    }
}
