/*
 * Creates and completes shop orders for a signed-in client. CreateOrder validates the cart and
 * stores an OtoOrder tied to a shipping address. It then prices each cart line from the product
 * table into Purchase rows and returns a view with localised purchase lines. CompleteOrder
 * rebuilds the purchase details from the stored rows, places a shop delivery order, commits the
 * unit of work and queues SendEmail as a Hangfire job. The static helpers build the purchases, the
 * delivery request and the language-specific detail lines used by both paths.
 */
using Hangfire;
using Microsoft.Extensions.Logging;
using TorroRex.Common.Exceptions;
using TorroRex.Common.Extensions;
using TorroRex.Entities.API.Models.AddressModels;
using TorroRex.Entities.API.Models.EmailModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.API.Models.PaymentModels.DTO;
using TorroRex.Entities.API.Models.PaymentModels.Requests;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Repositories;
using TorroRex.Repositories.Base;
using TorroRex.Repositories.Repositories;
using TorroRex.Repositories.Repositories.Contracts;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using TorroRex.Services.Strategies.Email;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace TorroRex.Services.Services.Orders
{
    public class ShopOrderCreator : BaseOrderCreator<CreateShopOrderModel, ShopOrderView>
    {
        private readonly IClientAddressService _clientAddressService;
        private readonly IPurchaseRepository _purchaseRepository;
        private readonly IProductRepository _productRepository;
        private readonly IEmailSendingStrategy<ShopOrderSummaryEmailData> _emailSendingStrategy;

        public ShopOrderCreator(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _clientAddressService = serviceProvider.GetClientAddressService();
            _purchaseRepository = serviceProvider.GetPurchaseRepository();
            _productRepository = serviceProvider.GetProductRepository();
            _emailSendingStrategy = serviceProvider.GetShopOrderSummaryEmailStrategy();
        }

        public override async Task<ShopOrderView> CreateOrder(CreateShopOrderModel order, int? clientId,
            ServiceLanguage language)
        {


            _logger.LogInformation("Shop order: {ord}", JsonSerializer.Serialize(order));
            // A shop order needs a client. The cart must be non-empty, and every line must have a
            // quantity above zero.
            if (clientId == null) throw new KSAException(KSAExceptionCode.Client.InvalidClientId);

            if (order.Purchases == null ||
                !order.Purchases.Any() ||
                order.Purchases.Any(x => x.Quantity <= 0)) //purchase is required with quantity > 0
                throw new KSAException(KSAExceptionCode.Shop.NoProductsOrderedInShop);

            var clientMsisdn = await _clientMssisdnRepository.Get(clientId.Value);

            if (clientMsisdn == null)
                throw new KSAException(KSAExceptionCode.Client.ClientMsisdnNotFound);

            // An explicit ShippingAddressId is looked up for this client; otherwise the client's
            // shipping address is used. Its Id is saved on the order so that CompleteOrder can
            // fetch the same address.
            var shippingAddress = order.ShippingAddressId.HasValue ? await _clientAddressService.Get(clientId, order.ShippingAddressId.Value) : await _clientAddressService.GetShippingAddress(clientId);


            // The order is saved first because its database Id becomes the OrderId of every
            // Purchase row.
            OtoOrder otoOrderSaved = await _orderRepository.Add(new OtoOrder()
            {
                OtoOrderId = await _rng.RandomId(),
                Status = OrderOtoStatus.Created,
                BoughtItemName = OrderType.Shop.GetDescription(),
                DeliveryType = PickupType.Home,
                SimType = SimType.Prepaid,
                MSISDN = clientMsisdn.PhoneNumber,
                ClientId = clientId.Value,
                ClientAddressId = shippingAddress.Id,
                Type = OrderType.Shop,
                AddedDate = DateTime.UtcNow
            });

            _logger.LogInformation("Shop order from DB: {orddb}", otoOrderSaved);

            // Prices are read from the product table. The request supplies only product ids and
            // quantities.
            var productsFromDatabase = await _productRepository.GetCartItems(order.Purchases.Select(x => x.ProductId));
            var purchases = GetPurchases(order.Purchases, productsFromDatabase, otoOrderSaved.Id);
            await _purchaseRepository.AddMany(purchases);
            var client = await _clientRepository.Find(clientId.Value);
            // A purchase whose product is not in productsFromDatabase drops out of the details,
            // because GetPurchasesDetails uses an inner join.
            var purchasesDetails = GetPurchasesDetails(purchases, productsFromDatabase, language);


            // The view combines the saved order, the localised purchase lines, the client record
            // and a customer built from the shipping address.
            return new ShopOrderView(otoOrderSaved, purchasesDetails, client,
                OTOCustomer.FromClientAddress(shippingAddress));
        }

        public override async Task CompleteOrder(ConfirmPaymentRequest request,
            int clientId,
            Payment paymentRecord,
            UnitOfWork uow,
            FullOrderDTO order,
            PaymentDetailsDTO paymentDetails,
            ServiceLanguage language)
        {
            // Requires ClientAddressId on the order, since Value throws InvalidOperationException
            // when it is null. The details are rebuilt from the stored purchases and current
            // product data.
            var shippingAddress = await _clientAddressService.Get(clientId, order.Base.ClientAddressId.Value);
            var purchases = await _purchaseRepository.GetAll(order.Base.Id);
            var productsFromDatabase = await _productRepository.GetCartItems(purchases.Select(x => x.ProductId));
            var purchasesDetails = GetPurchasesDetails(purchases, productsFromDatabase, language);
            ShopPlaceDeliveryOrderRequest placeDeliveryOrderRequest = GetPlaceDeliveryOrderRequest(order, purchasesDetails, order.Base.MSISDN, clientId, paymentRecord, shippingAddress);



            // The delivery order is placed before the commit, and the email job is queued only
            // after both, so an exception in either means no email is queued.
            await _deliveryService.PlaceShopDeliveryOrder(placeDeliveryOrderRequest, order.Base);
            uow.Commit();
            // Hangfire stores the method call with its serialised arguments, including the address
            // DTO, and runs it later outside this request. This is why SendEmail is public.
            BackgroundJob.Enqueue(() => SendEmail(clientId, order.Base.Id, paymentRecord.AssociatedOrderId, paymentDetails.Amount, language, shippingAddress));
        }

        /// <summary>
        /// Re-reads the client, purchases and products when the job runs, so the email reflects the
        /// data at send time. Errors are logged and rethrown so that Hangfire marks the job as
        /// failed.
        /// </summary>
        public async Task SendEmail(int clientId, int orderId, string associatedOrderId, decimal amount,
            ServiceLanguage language, ClientAddressDTO clientAddress)
        {
            try
            {
                var clientInformation = await _clientRepository.Find(clientId);
                var purchases = await _purchaseRepository.GetAll(orderId);
                var productsFromDatabase = await _productRepository.GetCartItems(purchases.Select(x => x.ProductId));
                var purchasesDetails = GetPurchasesDetails(purchases, productsFromDatabase, language);
                ShopOrderSummaryEmailData mailBody = new ShopOrderSummaryEmailData(associatedOrderId, amount,
                    purchasesDetails, OTOCustomer.FromClientAddress(clientAddress), clientInformation);
                await _emailSendingStrategy.Send(language, mailBody);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error when sending shop order email");
                throw;
            }
        }


        private static ShopPlaceDeliveryOrderRequest GetPlaceDeliveryOrderRequest(FullOrderDTO order,
            IEnumerable<PurchaseDetailsDTO> purchaseDetails, string phoneNumber, int clientId, Payment paymentRecord, ClientAddressDTO clientAddress)
        {
            // Amount is the payment amount rounded to two places. The delivery slot and shipping
            // notes are null when the order has no Details.
            return new ShopPlaceDeliveryOrderRequest
            {
                PaymentId = paymentRecord.Id,
                ClientId = clientId,
                AssociatedOrderId = paymentRecord.AssociatedOrderId,
                Amount = Math.Round(paymentRecord.Amount, 2),
                PhoneNumber = phoneNumber,
                Customer = OTOCustomer.FromClientAddress(clientAddress),
                BoughtItems = purchaseDetails,
                DeliverySlotFrom = order.Details?.DeliverySlotFrom,
                DeliverySlotTo = order.Details?.DeliverySlotTo,
                ShippingNotes = order.Details?.ShippingNotes
            };
        }

        /// <summary>
        /// Each cart ProductId is expected among products, and the first matching product supplies
        /// the unit price. SubTotalPrice is price times quantity, rounded by Math.Round's default
        /// banker's rounding, so 8.125 becomes 8.12.
        /// </summary>
        private static List<Purchase> GetPurchases(List<CartItem> cart, IEnumerable<Product> products, int orderId)
        {
            List<Purchase> purchases = new List<Purchase>();
            cart.ForEach(purchase =>
            {
                var price = products.FirstOrDefault(x => x.Id == purchase.ProductId).Price;
                purchases.Add(new Purchase()
                {
                    OrderId = orderId,
                    ProductId = purchase.ProductId,
                    Quantity = purchase.Quantity,
                    SubTotalPrice = Math.Round(price * purchase.Quantity, 2)
                });
            });
            return purchases;
        }

        /// <summary>
        /// Joins on ProductId, so each purchase yields one line per matching product and purchases
        /// without a product are left out. EN selects the English title and description; every
        /// other language gets the Arabic ones.
        /// </summary>
        public static IEnumerable<PurchaseDetailsDTO> GetPurchasesDetails(
            IEnumerable<Purchase> purchases, IEnumerable<Product> products, ServiceLanguage language) =>
            purchases.Join(products, pu => pu.ProductId, pr => pr.Id,
                (pu, pr) => new PurchaseDetailsDTO
                {
                    Price = Math.Round(pr.Price, 2),
                    Title = language == ServiceLanguage.EN ? pr.TitleEN : pr.TitleAR,
                    Description = language == ServiceLanguage.EN ? pr.DescriptionEN : pr.DescriptionAR,
                    Quantity = pu.Quantity,
                    SubTotalPrice = Math.Round(pu.SubTotalPrice,2),
                    SKU = pr.SKU,
                    CoverPhotoUrl = pr.CoverPhotoUrl,
                    Name = pr.Name,
                    Barcode=pr.Barcode
                });

    }
}
