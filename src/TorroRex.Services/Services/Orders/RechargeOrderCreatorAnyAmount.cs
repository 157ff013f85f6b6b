/*
 * Creates and completes recharge orders for an arbitrary amount. CreateOrder fills in the phone
 * number and checks that a subscription recharge names a plan. It also checks that the customer
 * can be queried, stores an OtoOrder, and returns a view whose price has VAT applied from global
 * settings. CompleteOrder marks the order completed and paid and commits the unit of work. It then
 * either posts a subscription adjustment without VAT or recharges by cash, depending on the linked
 * plan and the service option. A cash recharge of the main billing account is followed by an
 * adjustment equal to the balance change.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Repositories.Repositories.Contracts.Plans;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Orders
{
    public class RechargeOrderCreatorAnyAmount : BaseOrderCreator<RechargeOrderModel, ERechargeOrderView>
    {
        private readonly ICustomerHuaweiService _customerHuaweiService;
        private readonly IRechargeHuaweiService _rechargeHuaweiService;
        private readonly IGlobalSettingsService _globalSettingsService;
        private readonly ISecondaryPlanRepository _secondaryPlanRepository;
        private readonly IAccountsReceivablesHuaweiService _accountsReceivablesHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private const string ACCOUNT_GLOBAL_SETTINGS_KEY = "Account:account-global-Settings-all";


        public RechargeOrderCreatorAnyAmount(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _customerHuaweiService = serviceProvider.GetCustomerHuaweiService();
            _rechargeHuaweiService = serviceProvider.GetRechargeHuaweiService();
            _globalSettingsService = serviceProvider.GetGlobalSettingsService();
            _secondaryPlanRepository = serviceProvider.GetSecondaryPlanRepository();
            _accountsReceivablesHuaweiService = serviceProvider.GetAccountsReceivablesHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
        }

        /// <summary>
        /// Throws KSAException at each failed check. The order is stored before the VAT setting is
        /// read, so a missing VAT setting still throws after the order exists.
        /// </summary>
        public override async Task<ERechargeOrderView> CreateOrder(
            RechargeOrderModel orderModel, int? clientId, ServiceLanguage language)
        {



            // The number is taken from the client's stored MSISDN only when the request has none
            // and a client id is known. If there is neither, PhoneNumber stays as given.
            if (string.IsNullOrEmpty(orderModel.PhoneNumber) && clientId.HasValue)
            {
                var clientMsisdn = await _clientMssisdnRepository.Get(clientId.Value);

                if (clientMsisdn == null)
                    throw new KSAException(KSAExceptionCode.Client.ClientMsisdnNotFound);

                orderModel.PhoneNumber = clientMsisdn.PhoneNumber;
            }

            // A subscription recharge needs at least one of the primary or secondary plan ids.
            // Other purposes skip this check.
            if (orderModel.RechargePurpose == RechargePurpose.Subscription)
            {
                if (orderModel.SelectedPlanId == null && orderModel.SelectedSecondaryPlanId == null)
                    throw new KSAException(KSAExceptionCode.Plan.CannotCreateOrderWithoutSubscriptionPlan);
            }

            #region - Get Required Values -

            // The query result is not kept, so the call acts as a check. Any exception from it is
            // replaced by ErrorQueryCustomer.
            try
            {
                var customer = await _customerHuaweiService.QueryCustomerInformation(
                    orderModel.PhoneNumber.RemoveCountryCode());
            }
            catch 
            {
                throw new KSAException(KSAExceptionCode.RechargeDenomination.ErrorQueryCustomer);
            }

            #endregion

            // An order without a client gets ClientId 0. Home delivery, tier N4 and a prepaid SIM
            // are fixed for every recharge order.
            OtoOrder order = new OtoOrder()
            {
                OtoOrderId = await _rng.RandomId(),
                Status = OrderOtoStatus.Created,
                BoughtItemName = OrderType.Recharge.GetDescription(),
                DeliveryType = PickupType.Home,
                NumberTier = NumberTiers.N4,
                SimType = SimType.Prepaid,
                MSISDN = orderModel.PhoneNumber,
                ClientId = clientId ?? 0,
                Email = orderModel.Email,
                Type = OrderType.Recharge,
                SelectedPlanId = orderModel.SelectedPlanId,
                AddedDate = DateTime.UtcNow,
                SecondaryPlanId = orderModel.SelectedSecondaryPlanId
            };

            await _orderRepository.Add(order);

            var eOrderView = new ERechargeOrderView(order, orderModel.Amount);

            var settings = await _globalSettingsService.GetSettings();
            if (!settings.ContainsKey(SettingsType.VAT))
                throw new KSAException(KSAExceptionCode.Settings.MissingVAT);

            // The price comes from the requested Amount, and ApplyVAT receives the VAT setting as
            // the string stored in global settings.
            eOrderView.Price = eOrderView.Price.ApplyVAT(settings[SettingsType.VAT]);


            return eOrderView;
        }

        /// <summary>
        /// An order already marked Paid returns at once, so a repeated confirmation does not
        /// recharge the line twice.
        /// </summary>
        public override async Task CompleteOrder(
            ConfirmPaymentRequest request,
            int clientId,
            Payment paymentRecord,
            UnitOfWork uow,
            FullOrderDTO order,
            PaymentDetailsDTO paymentDetails,
            ServiceLanguage language)
        {


            if (order.Base.PaymentStatus == DeliveryPaymentStatus.Paid)
            {
                _logger.LogTrace("Completed Order will not Recharge By Cash");
                return;
            }
            // The status change is saved and committed before any Huawei call, so a failure in the
            // recharge steps below leaves the order Completed and Paid.
            order.Base.Status = OrderOtoStatus.Completed;
            order.Base.PaymentStatus = DeliveryPaymentStatus.Paid;

            await _orderRepository.Update(order.Base);

            uow.Commit();

            var globalSettings = await _globalSettingsService.GetSettings();

            RechargeModel rechargeModel = new RechargeModel();
            rechargeModel.AssociatedOrderId = order.Base.OtoOrderId;
            // The paid amount is converted to Huawei units with the conversion rate setting. The
            // dictionary indexer throws KeyNotFoundException if that setting is absent.
            rechargeModel.Amount = paymentRecord.Amount.ConvertToHuaweiPrice(globalSettings[SettingsType.OTOHuaweiConversionRateToSar]);
            rechargeModel.PhoneNumber = order.Base.MSISDN.ToSaudiNationalNumber();
            #region - Check If Disable Recharge Cash Service -
            // When a secondary plan id is set, only the secondary plan is checked, even if a
            // primary id is also present. The adjustment path is taken when that plan has
            // SendInitialBalance false. If the service option disables sending initial balance,
            // neither branch runs and cash recharge follows.
            if (order.Base.SecondaryPlanId != null && !_serviceOption.DisabledServices.IsSendInitialBalanceDisabled) 
            { 
                var SecondaryPlan = await _secondaryPlanRepository.Find(order.Base.SecondaryPlanId.Value);
                if(SecondaryPlan != null && SecondaryPlan.SendInitialBalance == false)
                {
                    await SubscriptionAdjustmentWihtoutVAT(order.Base.MSISDN.RemoveCountryCode(), paymentRecord.Amount, globalSettings);
                    return;
                }
            }
            else if(order.Base.SelectedPlanId != null && !_serviceOption.DisabledServices.IsSendInitialBalanceDisabled)
            {
                // For a primary plan, the adjustment path is taken when SendInitialBalance is
                // true. A plan that is not found falls through to cash recharge.
                var primaryPlan = await _primaryPlanRepository.Find(order.Base.SelectedPlanId.Value);
                if (primaryPlan != null && primaryPlan.SendInitialBalance == true)
                {
                    await SubscriptionAdjustmentWihtoutVAT(order.Base.MSISDN.RemoveCountryCode(), paymentRecord.Amount, globalSettings);
                    return;
                }
            }
            #endregion

            var rechargeResult = await _rechargeHuaweiService.QueryRechargeHuaweiByCash(rechargeModel);

            // The credited amount is the balance difference, so an old balance of 500 and a new
            // one of 1500 give 1000.
            var balanceAmont = rechargeResult.NewBalanceAmt - rechargeResult.OldBalanceAmt;

            // Only a recharge on the main billing account triggers the ChargedByCash adjustment.
            // Other balance types end after the cash recharge.
            if (rechargeResult.BalanceType == "C_MAIN_BILLING_ACCOUNT")
            {
                await _rechargeHuaweiService.Adjustment(balanceAmont, rechargeModel.AssociatedOrderId, rechargeModel.PhoneNumber, AdjustmentBalanceType.ChargedByCash);
            }
        }

        /// <summary>
        /// VAT is removed from the payment first, and the result is then converted with the rate
        /// from the passed settings, so the adjustment carries the pre-VAT amount. Throws
        /// KeyNotFoundException if the rate is missing.
        /// </summary>
        private async Task SubscriptionAdjustmentWihtoutVAT(string msisdn, decimal paymentAmount, Dictionary<SettingsType, string> globalSettings)
        {
            long amountWithoutVAT = paymentAmount.GetAmountBeforeVAT()
                .ConvertToHuaweiPrice(globalSettings[SettingsType.OTOHuaweiConversionRateToSar]);
            await _accountsReceivablesHuaweiService.VATAdjustment(amountWithoutVAT, msisdn, AdjustmentBalanceType.SubscriptionWithoutVAT);
        }
    }
}
