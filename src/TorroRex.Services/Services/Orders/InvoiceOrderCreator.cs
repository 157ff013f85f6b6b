/*
 * Creates invoice-payment orders and completes them after payment. CreateOrder looks up the
 * client's MSISDN, asks the offering service for that number's purchased primary offering, and
 * matches it against the cached primary plan list to set SelectedPlanId. It then stores a
 * Processing order whose Note holds the invoice number. CompleteOrder marks the order Completed
 * with CASH payment status, commits the unit of work, and then asks the recharge service to pay
 * the invoice for the order's number.
 */
using Hangfire;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.API.Models.OTOModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Orders
{
    public class InvoiceOrderCreator :
        BaseOrderCreator<CreateInvoiceOrderModel, InvoiceOrderView>
    {
        private readonly IOfferingHuaweiService _offeringHuaweiService;
        private readonly IPrimaryPlanRepository _primaryPlanRepository;
        private readonly IRechargeHuaweiService _rechargeHuaweiService;
        /// <summary>
        /// Fixed key, so every call in the process reads and refreshes one cache entry holding all
        /// primary plans.
        /// </summary>
        private const string CLIENT_PRIMARY_PLANS_KEY = "Client:client-primary-plans-all";


        public InvoiceOrderCreator(IServiceProvider serviceProvider, IMemoryCache memoryCache) : base(serviceProvider, memoryCache)
        {
            _offeringHuaweiService = serviceProvider.GetOfferingHuaweiService();
            _primaryPlanRepository = serviceProvider.GetPrimaryPlanRepository();
            _rechargeHuaweiService = serviceProvider.GetRechargeHuaweiService();
        }

        public override async Task<InvoiceOrderView> CreateOrder(CreateInvoiceOrderModel order, int? clientId, ServiceLanguage language)
        {
            logger.LogInformation("Create invoice order request from frontend: {ord}", JsonSerializer.Serialize(order));

            if (clientId is null)
                throw new KSAException(KSAExceptionCode.Client.InvalidUser);

            var clientMsisdn = await _clientMssisdnRepository.Get(clientId.Value);
            if (clientMsisdn is null)
                throw new KSAException(KSAExceptionCode.Client.ClientDoesNotHaveMSISDN);

            // The offering query takes the number without its country code, while the order below
            // stores PhoneNumber unchanged.
            var purchasedPrimaryPlan = await _offeringHuaweiService.QueryPurchasedPrimaryOffering(clientMsisdn.PhoneNumber.RemoveCountryCode());

            // When no cached plan has the purchased OfferingId, primaryPlan stays null and the
            // order is saved with no SelectedPlanId.
            var primaryPlan = (await GetCachedPrimaryPlans()).Where(p => p.OfferingId == purchasedPrimaryPlan?.OfferingId).FirstOrDefault();

            var newOrder = new OtoOrder()
            {
                OtoOrderId = await _rng.RandomId(),
                Status = OrderOtoStatus.Processing,
                BoughtItemName = OrderType.InvoiceOrder.GetDescription(),
                DeliveryType = PickupType.ShippingAddress,
                SimType = SimType.NewSIM,
                MSISDN = clientMsisdn.PhoneNumber,
                ClientId = clientId.Value,
                Type = OrderType.InvoiceOrder,
                AddedDate = DateTime.UtcNow,
                Note = order.InvoiceNo,
                SelectedPlanId = primaryPlan?.Id
            };

            // Add's result replaces the local entity, so the log and the view both use what the
            // repository returns.
            newOrder = await _orderRepository.Add(newOrder);
            logger.LogInformation("Invoice order from DB: {orddb}", JsonSerializer.Serialize(newOrder));

            // The price shown comes from the request; the stored order does not keep it.
            return new InvoiceOrderView(newOrder, order.Price);
        }

        public override async Task CompleteOrder(ConfirmPaymentRequest request, int clientId, Payment paymentRecord,
          UnitOfWork uow, FullOrderDTO order, PaymentDetailsDTO paymentDetails, ServiceLanguage language)
        {
            logger.LogTrace("CompleteOrder for orderID: {oId} with status: {oType}", order?.Base?.Id, order?.Base?.PaymentStatus);

            // CASH is the status that completion itself sets below, so a repeated call for the
            // same order returns here and the invoice is not recharged twice.
            if (order.Base.PaymentStatus == DeliveryPaymentStatus.CASH)
            {
                logger.LogTrace($"Completed Order {order?.Base?.Id}, will not Pay Invoice By Cash");
                return;
            }


            order.Base.Status = OrderOtoStatus.Completed;
            order.Base.PaymentStatus = DeliveryPaymentStatus.CASH;

            // The status change is committed before the recharge call, so if the recharge throws,
            // the order already stays Completed and CASH.
            await uow.OrderRepository.Update(order.Base);

            logger.LogTrace("CompleteOrder for orderID: {oId} has updated order status to be: {oStatus}", order?.Base?.Id, order?.Base?.PaymentStatus);
            uow.Commit();
            logger.LogTrace("CompleteOrder for orderID: {oId} has updated order status to be: {oStatus}", order?.Base?.Id, order?.Base?.PaymentStatus);

            var rechargeModel = new RechargeModel();
            rechargeModel.AssociatedOrderId = order?.Base?.OtoOrderId;
            // A null MSISDN gives a null PhoneNumber, because the null-conditional chain stops
            // before the conversion.
            rechargeModel.PhoneNumber = order?.Base?.MSISDN?.ToSaudiNationalNumber();

            logger.LogTrace("rechargeModel: {obj}, for orderId: {oId}", JsonSerializer.Serialize(rechargeModel), order?.Base?.Id);

            // The recharge amount comes from the payment record, not from any price on the order.
            await _rechargeHuaweiService.RechargeInvoiceByCash(rechargeModel, paymentRecord.Amount);
        }

        private async Task<System.Collections.Generic.IEnumerable<PrimaryPlan>> GetCachedPrimaryPlans()
        {
            var cachedKey = CLIENT_PRIMARY_PLANS_KEY;
            // When this flag is on, the entry is dropped on every call, so the plans are reloaded
            // from the repository each time.
            if (_configurationService.General.CachingEnableFreeCache)
                _memoryCache.Remove(cachedKey);

           

            return await _memoryCache.GetOrCreateAsync(cachedKey, async entry =>
            {
                // The entry expires at whichever limit comes first. For example, with 7 absolute
                // days and 1 sliding day, a day without reads drops it, and steady use still drops
                // it after 7 days.
                entry.AbsoluteExpirationRelativeToNow = TimeSpan.FromDays(_configurationService.General.cachingAbsoluteExpirationRelativeToNowDays);
                entry.SetSlidingExpiration(TimeSpan.FromDays(_configurationService.General.cachingSlidingExpirationDays));
                return await _primaryPlanRepository.GetAll();
            });
        }
    }
}
