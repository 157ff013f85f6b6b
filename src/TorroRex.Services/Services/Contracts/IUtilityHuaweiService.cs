/*
 * A contract for order-summary pricing: OrderSummary works from a one-off-fee request, while the
 * synchronous Construct methods each build an order summary for one kind of order (MBB, guest,
 * postpaid, prepaid, extra SIM, BlueJunior SIM) from inputs the caller has already gathered, such
 * as fee lists, plans, settings and the active number category.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.UtilityServices;
using TorroRex.Entities.Enums;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.API.Models;
using TorroRex.Entities.API.Models.ExtraSimModels;

namespace TorroRex.Services.Services.Contracts
{
    public interface IUtilityHuaweiService
    {
        Task<OrderSummaryResponse> OrderSummary(CalOneOffFeeRequest request, ServiceLanguage language, int? clientId = null);
        /// <summary>
        /// Both offering ids are optional and default to null, so a caller may price a primary
        /// offering, a secondary one, or pass neither.
        /// </summary>
        Task<decimal> CalculatePlanFees(string primaryOfferingId = null, string secondaryOfferingId = null);
        OrderSummaryResponse ConstructMBBOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, SecondaryPlan secondaryPlan, Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory);
        OrderSummaryResponse ConstructGuestOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, SecondaryPlan secondaryPlan, Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory);
        OrderSummaryResponse ConstructPostpaidOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, PrimaryPlan primaryPlan, CalOneOffFeeRequest request, Commitment commitment, Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory);
        OrderSummaryResponse ConstructPrepaidOrderSummary(List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, PrimaryPlan primaryPlan, CalOneOffFeeRequest request, Dictionary<SettingsType, string> settings, ServiceLanguage language, NumberCategoryMapping activeNumberCategory);
        /// <summary>
        /// Unlike the other Construct methods, the extra-SIM summary takes a SIM count and no fee
        /// list.
        /// </summary>
        OrderSummaryResponse ConstructExtraSimOrderSummary(MultiSimDTO extraSimInfo, int extraSimCount, Dictionary<SettingsType, string> settings, ServiceLanguage language);
        OrderSummaryResponse ConstructBlueJuniorSimOrderSummary(MultiSimDTO extraSimInfo, List<CalOneOffFeeRspMsgOneOffFeeListOneOffFee> oneOffFeeList, Dictionary<SettingsType, string> settings, ServiceLanguage language);
        /// <summary>
        /// Takes two primary plans, the second named for the service number, and asynchronously
        /// yields the secondary plan to use.
        /// </summary>
        Task<SecondaryPlan> PrepareMGMSecondaryPlanRequest(string msisdn, PrimaryPlan primaryPlan, PrimaryPlan ServiceNumberprimaryPlan);
    }
}
