/*
 * Declares an awaited contract for cash and voucher recharges, recharge logs and balance
 * adjustments.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Database.Models.SubscriberServices;
using TorroRex.Entities.Enums;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Contracts
{
    public interface IRechargeHuaweiService
    {
        Task<RechargeDTO> QueryRechargeByCash(RechargeModel rechargeModel);
        /// <summary>
        /// The amount is passed apart from the model, unlike the query methods.
        /// </summary>
        Task<RechargeDTO> RechargeInvoiceByCash(RechargeModel rechargeModel, decimal amount);
        Task<RechargeDTO> QueryRechargeHuaweiByCash(RechargeModel rechargeModel);
        Task<IEnumerable<RechargeLogEntryDTO>> QueryRechargeLog(RechargeLogModel rechargeLog);
        Task<RechargeVoucherDTO> QueryRechargeByVoucher(RechargeVoucherModel rechargeModel, int ClientId);
        /// <summary>
        /// adjustmentBalanceType is optional and defaults to AdjustmentBalanceType.Balance when
        /// omitted.
        /// </summary>
        Task<RechargeDTO> Adjustment(decimal amount, string associatedOrderId, string phoneNumber, AdjustmentBalanceType adjustmentBalanceType = AdjustmentBalanceType.Balance);
    }
}
