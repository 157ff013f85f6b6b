/*
 * Email data summarising a SIM order, built in one constructor from the order, its summary,
 * client, optional store and language.
 */
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class SIMOrderSummaryEmailData
    {
        public Client Client { get; set; }
        public string OrderId { get; set; }
        public PickupType PickupType { get; set; }
        public OrderSummaryResponse OrderSummary { get; set; }
        public Store Store { get; set; }
        public ServiceLanguage Language { get; set; }

        public SIMOrderSummaryEmailData(OtoOrder order, OrderSummaryResponse orderSummary, Client client, Store store, ServiceLanguage language)
        {
            Client = client;
            // Keeps only the order's OtoOrderId; a null order throws here.
            OrderId = order.OtoOrderId;
            // The store decides the pickup type: a null store yields Delivery, any store yields
            // Pickup.
            PickupType = store == null ? PickupType.Delivery : PickupType.Pickup;
            OrderSummary = orderSummary;
            Store = store;
            Language = language;
        }
    }
}
