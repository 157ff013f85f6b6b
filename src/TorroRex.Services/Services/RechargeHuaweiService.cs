/*
 * Sends balance recharges and recharge-log queries to a Huawei billing endpoint, using the Post
 * method inherited from BaseHuaweiService. Each recharge entry point first runs ValidateRecharge.
 * That step strips the country code from the phone number in place and queries the customer's
 * information. The three cash entry points then check the stored order's payment status, each
 * requiring a different status, and set the amount in their own way. All three share
 * RechargeByCash, which retries a failed post with a pause between attempts. Voucher recharges
 * encrypt the PIN before posting and submit a success event, while Adjustment posts a VAT
 * adjustment through the accounts receivables service.
 */
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.Adjust;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.RechargeDenominationModels.DTO;
using TorroRex.Entities.Constants;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Database.Models.RechargeServices;
using TorroRex.Entities.Database.Models.XMLResponses.ArServices;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Helpers;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace TorroRex.Services.Services
{
   public class RechargeHuaweiService : BaseHuaweiService, IRechargeHuaweiService
    {
        private readonly IEncryptionService _encryptionService;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly IRechargeDenominationService _rechargeDenominationService;
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IOtoOrderRepository _orderRepository;
        private readonly IAdjustService _adjustService;
        private readonly IAccountsReceivablesHuaweiService _accountsReceivablesHuaweiService;
        /// <summary>
        /// Counts retries after the first attempt, not total attempts: RechargeByCash starts at
        /// trialCount 0 and throws once a post fails at trialCount 3, so at most four posts are
        /// made with three 5-second pauses between them.
        /// </summary>
        private readonly int RETRY_COUNT = 3;

        public RechargeHuaweiService(IServiceProvider serviceProvider,IHttpContextAccessor httpContextAccessor) : base(serviceProvider, httpContextAccessor)
        {
            _encryptionService = serviceProvider.GetEncryptionService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _rechargeDenominationService = serviceProvider.GetRechargeDenominationService();
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _orderRepository = serviceProvider.GetOtoOrderRepository();
            _accountsReceivablesHuaweiService = serviceProvider.GetArHuaweiService();
            _adjustService = serviceProvider.GetAdjustService();
        }

        /// <summary>
        /// Requires the order's status to be COMPLETED and derives the amount from the order's
        /// selected plan. The plan's denomination has VAT applied and is then converted with the
        /// DecimalFactor setting, replacing any Amount the caller set.
        /// </summary>
        public async Task<RechargeDTO> QueryRechargeByCash(RechargeModel rechargeModel)
        {
            await ValidateRecharge(rechargeModel);
            var order = await _orderRepository.GetByOtoOrderId(rechargeModel.AssociatedOrderId);
            // A missing order also fails this check, because a null order gives a null status,
            // which never equals COMPLETED.
            if (order?.PaymentStatus != DeliveryPaymentStatus.COMPLETED)
            {
                throw new KSAException(KSAExceptionCode.Order_PaymentNotDoneYet);
            }
            // SelectedPlanId must have a value here, since calling Value on an empty nullable
            // throws InvalidOperationException before the plan lookup.
            RechargeDenominationDTO rechargeDenominationDTO = await _rechargeDenominationService.Get(order.SelectedPlanId.Value);

            if (rechargeDenominationDTO==null)
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination_PlanNotFoundSingle);
            }

            Dictionary<SettingsType, string> globalSettings = await _globalSettingsService.GetSettings();

            // The VAT-inclusive value overwrites Denomination on the fetched DTO, so the next line
            // converts the price including VAT. Both settings keys must exist, or the dictionary
            // indexer throws KeyNotFoundException.
            rechargeDenominationDTO.Denomination = rechargeDenominationDTO.Denomination.ApplyVAT(globalSettings[SettingsType.VAT]);
            rechargeModel.Amount = rechargeDenominationDTO.Denomination.ConvertToHuaweiPrice(globalSettings[SettingsType.DecimalFactor]);

            try
            {
                return await RechargeByCash(rechargeModel, globalSettings);
            }
            catch (Exception e)
            {
                // The bare throw rethrows with the original stack trace, so callers still receive
                // Order_RechargeFailed after retries run out.
                _logger.LogError("Error occurred while charging with BSS or while retrying @ERecharge Order", e);
                throw;
            }
        }

        /// <summary>
        /// Requires Paid status and sends rechargeModel.Amount exactly as the caller supplied it,
        /// with no plan lookup, VAT or DecimalFactor conversion.
        /// </summary>
        public async Task<RechargeDTO> QueryRechargeHuaweiByCash(RechargeModel rechargeModel)
        {
            await ValidateRecharge(rechargeModel);
            var order = await _orderRepository.GetByOtoOrderId(rechargeModel.AssociatedOrderId);
            if (order?.PaymentStatus != DeliveryPaymentStatus.Paid)
            {
                throw new KSAException(KSAExceptionCode.Order_PaymentNotDoneYet);
            }
            var globalSettings = await _globalSettingsService.GetSettings();

            try
            {
                return await RechargeByCash(rechargeModel, globalSettings);
            }
            catch (Exception e)
            {
                _logger.LogError("Error occurred while charging with BSS or while retrying @RechargeAmount Order", e);
                throw;
            }
        }

        /// <summary>
        /// Requires CASH status and takes the amount from the parameter. The amount is converted
        /// with DecimalFactor only, with no VAT applied.
        /// </summary>
        public async Task<RechargeDTO> RechargeInvoiceByCash(RechargeModel rechargeModel, decimal amount)
        {
            await ValidateRecharge(rechargeModel);
            var order = await _orderRepository.GetByOtoOrderId(rechargeModel.AssociatedOrderId);
            if (order?.PaymentStatus != DeliveryPaymentStatus.CASH)
            {
                throw new KSAException(KSAExceptionCode.Order_PaymentNotDoneYet);
            }
            Dictionary<SettingsType, string> globalSettings = await _globalSettingsService.GetSettings();
            rechargeModel.Amount = amount.ConvertToHuaweiPrice(globalSettings[SettingsType.DecimalFactor]);

            try
            {
                return await RechargeByCash(rechargeModel, globalSettings);
            }
            catch (Exception e)
            {
                _logger.LogError("Error occurred while charging with BSS or while retrying @Invoice Order", e);
                throw;
            }
        }

        /// <summary>
        /// Each failed post calls this method again with trialCount one higher, so the retry state
        /// lives only in the parameter. Callers normally leave trialCount at its default of 0.
        /// </summary>
        public async Task<RechargeDTO> RechargeByCash(RechargeModel rechargeModel, Dictionary<SettingsType, string> globalSettings, int trialCount = 0)
        {
            RechargeByCashRspMsg response = null;
            try
            {
                response = await Post<RechargeByCash_Rsp, RechargeByCashRspMsg>("apiaccess/RechargeServices/RechargeServices", HuaweiMessageBuilder.RechargeByCashMessage(rechargeModel));
            }
            catch (Exception e)
            {
                // Failed attempts are logged only at trace level, and the final failure surfaces
                // to the caller as a KSAException.
                _logger.LogTrace(
                    $"Recharge Err: Amount is not reflected, will retry to charge again now, count of trials is: {trialCount}",
                    e);
                if (RETRY_COUNT == trialCount)
                {
                    throw new KSAException(KSAExceptionCode.Order_RechargeFailed);
                }
                // A fixed five-second wait before each retry, so an exhausted sequence takes about
                // fifteen seconds of waiting on top of the posts themselves.
                await Task.Delay(5000);
                return await RechargeByCash(rechargeModel, globalSettings, ++trialCount);
            }

            // The result carries the old and new balance amounts and the balance type from the
            // Huawei response, along with the settings used to build the DTO.
            return new RechargeDTO(response.BalanceInfo.OldBalanceAmt, response.BalanceInfo.NewBalanceAmt,
                globalSettings, response.BalanceInfo.BalanceType);
        }

        /// <summary>
        /// Posts only the VAT portion of rechargeAmount as an adjustment, not the full amount,
        /// after converting it with DecimalFactor.
        /// </summary>
        public async Task<RechargeDTO> Adjustment(decimal rechargeAmount, string associatedOrderId, string phoneNumber,
            AdjustmentBalanceType adjustmentBalanceType = AdjustmentBalanceType.AirTimeBalance)
        {
            try
            {
                var settings = await _globalSettingsService.GetSettings();
                decimal vatAmount = rechargeAmount.getVAT();
                vatAmount = vatAmount.ConvertToHuaweiPrice(settings[SettingsType.DecimalFactor]);

                AdjustmentResultMsg results = await _accountsReceivablesHuaweiService.VATAdjustment(vatAmount, phoneNumber, adjustmentBalanceType);

                if (results != null)
                {
                    return new RechargeDTO((decimal)results.AdjustmentResult.AdjustmentInfo.OldBalanceAmt, (decimal)results.AdjustmentResult.AdjustmentInfo.NewBalanceAmt, settings, results.AdjustmentResult.AdjustmentInfo.BalanceType);
                }

                // This throw sits inside the try, so the catch below re-wraps it with its own
                // message.
                throw new KSAException(KSAExceptionCode.RechargeDenomination_RechargeFailed);
            }
            catch (Exception ex)
            {
                // Every failure, including settings, conversion or adjustment errors, reaches the
                // caller as RechargeDenomination_RechargeFailed with the original exception's
                // message.
                throw new KSAException(KSAExceptionCode.RechargeDenomination_RechargeFailed, ex.Message);
            }
        }

        /// <summary>
        /// The plain PIN is never placed in the message; it is AES-GCM encrypted under the Huawei
        /// key before the voucher message is built.
        /// </summary>
        public async Task<RechargeVoucherDTO> QueryRechargeByVoucher(RechargeVoucherModel rechargeModel, int clientId)
        {
            await ValidateRecharge(rechargeModel);
            string pin = _encryptionService.AesGCMEncrypt(rechargeModel.PIN, EncryptionKeys.Huawei.EncryptionKey);
            var response = await Post<RechargeByVoucher_Rsp, RechargeByVoucherRspMsg>("apiaccess/RechargeServices/RechargeServices", HuaweiMessageBuilder.RechargeByVoucherMessage(rechargeModel, pin));
            var globalSettings = await _globalSettingsService.GetSettings();
            // The DTO is built before the null check, so it is returned even when no response came
            // back.
            var result = new RechargeVoucherDTO(response, globalSettings);
           
            if (response != null)
            {
                // The success event is submitted only for a non-null response, with the top-up
                // amount converted to float.
                await _adjustService.SubmitEvent(new AdjustEventRechargeParameters(AdjustEvent.RechargeSuccessSharedVoucher, PaymentMethod.SharedVoucher, clientId, 0,
                    RechargeType.Recharge, RechargeParty.Customer, rechargeModel.PhoneNumber,
                    Convert.ToSingle(result.TopupAmount)));
            }

            return result;
        }

        /// <summary>
        /// A null model, paging info or time period is rejected before anything is posted.
        /// </summary>
        public async Task<IEnumerable<RechargeLogEntryDTO>> QueryRechargeLog(RechargeLogModel rechargeLog)
        {
            if (rechargeLog == null || rechargeLog.PagingInfo == null || rechargeLog.TimePeriod == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei_QueryRechargeLogFailed);
            }

            // The country code is stripped in place, so the caller's model is changed as well.
            rechargeLog.PhoneNumber = rechargeLog.PhoneNumber.RemoveCountryCode();

            var response = await Post<QueryRechargeLog_Rsp, QueryRechargeLogRspMsg>(
                "apiaccess/RechargeServices/RechargeServices",
                HuaweiMessageBuilder.QueryRechargeLog(rechargeLog));

            // A response with no log entries yields an empty list. Otherwise the projection is
            // lazy and runs when the caller enumerates the result.
            return response.RechargeLog?.Select(x => new RechargeLogEntryDTO(x)) ?? new List<RechargeLogEntryDTO>();
        }

        /// <summary>
        /// Checks run in order: null model, then null phone number, then the customer lookup, which
        /// runs only after the country code is removed.
        /// </summary>
        private async Task ValidateRecharge(BaseRechargeModel rechargeModel)
        {
            if (rechargeModel == null)
            {
                throw new KSAException(KSAExceptionCode.Huawei_QueryRechargeLogFailed);
            }
            else if (rechargeModel.PhoneNumber == null)
            {
                throw new KSAException(KSAExceptionCode.General_PhoneNumberInvalidForRecharge);
            }
            else
            {
                rechargeModel.PhoneNumber = rechargeModel.PhoneNumber.RemoveCountryCode();
                try
                {
                   // Any exception from the lookup, network errors included, is replaced by
                   // RechargeDenomination_PhoneNumberInvalid, and the original exception is
                   // discarded.
                   await _customerHuaweiService.QueryCustomerInformation(rechargeModel.PhoneNumber);
                }
                catch
                {
                    throw new KSAException(KSAExceptionCode.RechargeDenomination_PhoneNumberInvalid);
                }
            }
        }
    }
}
