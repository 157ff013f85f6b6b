/*
 * Email data for a shop order summary; the single constructor stores order id, total, purchase
 * details, customer and client unchanged.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.EmailModels
{
    public class ShopOrderSummaryEmailData
    {
        public string OrderId { get; set; }
        public decimal TotalAmount { get; set; }
        public IEnumerable<PurchaseDetailsDTO> PurchasesDetails { get; set; }
        public OTOCustomer Customer { get; set; }
        public Client Client { get; set; }

        public ShopOrderSummaryEmailData(string orderId, decimal totalAmount, IEnumerable<PurchaseDetailsDTO> purchasesDetails, OTOCustomer customer, Client client)
        {
            OrderId = orderId;
            TotalAmount = totalAmount;
            // Kept as the given sequence, not copied, so a lazy query runs again each time it is
            // enumerated.
            PurchasesDetails = purchasesDetails;
            Customer = customer;
            Client = client;
        }
    }
}
