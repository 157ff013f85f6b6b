/*
 * Creates and completes prepaid recharge orders. CreateOrder fills in whichever of phone number or
 * client id is missing, then checks that the number exists. It stores a RECHARGE OtoOrder for the
 * chosen top-up denomination and returns a view whose price includes VAT from the global settings.
 * CompleteOrder skips orders whose payment is already completed. Otherwise it marks the order
 * recharged and paid, commits, recharges the number for the paid amount, and adjusts any increase
 * in the main billing balance.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.API.Models.RechargeDenominationModels.DTO;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Common.Exceptions;
namespace TorroRex.Services.Services.Orders
{
    public class ERechargeOrderCreator : BaseOrderCreator<CreateERechargeOrderModel, ERechargeOrderView>
    {
        private const string ACCOUNT_GLOBAL_SETTINGS_KEY = "Account:account-global-Settings-all";
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IRechargeHuaweiService _rechargeHuaweiService;
        private readonly IRechargeDenominationService _rechargeDenominationService;
        private readonly IGlobalSettingsService _globalSettingsService;
        public ERechargeOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _rechargeHuaweiService = serviceProvider.GetRechargeHuaweiService();
            _rechargeDenominationService = serviceProvider.GetRechargeDenominationService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
        }

        /// <summary>
        /// The two branches fill gaps in opposite directions. A logged-in client without a phone
        /// number gets the number from its MSISDN record, while a phone number without a client
        /// gets the client id from that number's record.
        /// </summary>
        public async override Task<ERechargeOrderView> CreateOrder(CreateERechargeOrderModel orderModel, int? clientId, ServiceLanguage language)
        {
            if (string.IsNullOrEmpty(orderModel.PhoneNumber) && clientId.HasValue)
            {
                var clientMsisdn = await _clientMssisdnRepository.Get(clientId.Value);
                if (clientMsisdn == null)
                    throw new KSAException(KSAExceptionCode.Client_NotFound);
                orderModel.PhoneNumber = clientMsisdn.PhoneNumber;
            }
            // Any failure of the customer query becomes RechargeDenomination_INVALID_MSISDN, and
            // the original exception is discarded.
            try
            {
                await _customerHuaweiService.QueryCustomerInformation(orderModel.PhoneNumber.RemoveCountryCode());

            }
            catch 
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination_INVALID_MSISDN);
            }
           
           
            if (!string.IsNullOrEmpty(orderModel.PhoneNumber) && !clientId.HasValue)
            {
                var clientMsisdn = await _clientMssisdnRepository.GetClientByPhoneNumber(orderModel.PhoneNumber.RemoveCountryCode());
                if (clientMsisdn == null)
                    throw new KSAException(KSAExceptionCode.Client_NotFound);
                clientId = clientMsisdn.Id;
            }

            var topUpPlan = await _rechargeDenominationService.Get(orderModel.TopUpPlanId);


            if (topUpPlan == null)
                throw new KSAException(KSAExceptionCode.RechargeDenomination_INVALID_TOPUPPLAN);

            // ClientId falls back to 0 when no client id was resolved. SelectedPlanId holds the
            // top-up denomination id rather than a subscription plan.
            var order = new OtoOrder
            {
                OtoOrderId = await _rng.RandomId(),
                Status = OrderOtoStatus.NEW,
                BoughtItemName = "eRecharge",
                DeliveryType = PickupType.Schedule_Delivery,
                NumberTier = NumberTiers.NormalType,
                SimType = Entities.Enums.SimType.PRIMARY,
                MSISDN = orderModel.PhoneNumber,
                ClientId = clientId ?? 0,
                Email = orderModel.Email,
                Type = OrderType.RECHARGE,
                SelectedPlanId = orderModel.TopUpPlanId,
                AddedDate = DateTime.UtcNow

            };

            // The order is stored before the VAT setting is checked, so a missing VAT_Value throws
            // Settings_NotFound after the row exists.
            await _orderRepository.Add(order);
            var model = new ERechargeOrderView(order, topUpPlan);
            var globalSettings = await _globalSettingsService.GetSettings();
            if (!globalSettings.ContainsKey(SettingsType.VAT_Value))
                throw new KSAException(KSAExceptionCode.Settings_NotFound);
            // The view's price is replaced by the VAT-applied amount, using the configured
            // VAT_Value.
            model.Price = model.Price.ApplyVAT(globalSettings[SettingsType.VAT_Value]);
            return model;
        }


        public async override Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord, UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            // This guard means a repeated payment confirmation on an already paid order never
            // triggers a second recharge.
            if (order.Base.PaymentStatus == DeliveryPaymentStatus.COMPLETED)
            {
                _logger.LogTrace("Completed Order will not Recharge By Cash");
                return;
            }

            // The status change is committed before the recharge request is sent.
            order.Base.Status = OrderOtoStatus.RECHARGED_SUCCESSFULLY;
            order.Base.PaymentStatus = DeliveryPaymentStatus.COMPLETED;
            await _orderRepository.Update(order.Base);
            uow.Commit();
            var model = new RechargeModel()
            {
                AssociatedOrderId = order.Base.OtoOrderId,
                Amount = Convert.ToInt64(paymentRecord.Amount),
                PhoneNumber = order.Base.MSISDN.ToSaudiNationalNumber()
                
            };

            var rechargeResult =await _rechargeHuaweiService.QueryRechargeByCash(model);
            // The difference between the two balances is the amount the recharge added. For
            // example, an old balance of 5 and a new balance of 55 give 50, which is adjusted with
            // RefundToUsedBalance. This happens only for the C_MAIN_BILLING_ACCOUNT balance type
            // and only when the difference is positive.
            decimal amountUsed = rechargeResult.NewBalanceAmt - rechargeResult.OldBalanceAmt;
            if (rechargeResult.BalanceType == "C_MAIN_BILLING_ACCOUNT" && amountUsed > 0)
            {
                await _rechargeHuaweiService.Adjustment(amountUsed, model.AssociatedOrderId, model.PhoneNumber, AdjustmentBalanceType.RefundToUsedBalance);
            }

        }

    }
}
