/*
 * Builds the create-order payload from a stored order, the client and a placement request. Home
 * delivery is the base case, pick-up reuses it and only adds a location code, and shop orders map
 * the bought items directly. Every path fills the customer through Contact, which merges the
 * client's name and email with the request's address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.OTOModels.RequestModels
{
    // The order OTO is asked to deliver: to the customer's address, to a store for pick-up, or a shop order.
    public class CreateOrderRequest : BaseOTORequest
    {
        public string OrderId { get; set; }
        /// <summary>
        /// Defaults to "paid"; none of the factory methods change it.
        /// </summary>
        public string PaymentMethod { get; set; } = "paid";
        public decimal Amount { get; set; }
        public string ShippingNotes { get; set; }
        public DateTime? DeliverySlotFrom { get; set; }
        public DateTime? DeliverySlotTo { get; set; }
        public string PickupLocationCode { get; set; }
        public CreateOrderCustomer Customer { get; set; }
        public List<CreateOrderItem> Items { get; set; }

        public static CreateOrderRequest FromHomeDelivery(OtoOrder order, PlaceDeliveryOrderRequest request, Client client, string sku, List<RequestExtraSimItem> extraSims)
        {
            // The main line uses the given SKU and the order's item name; without a BoughtItem it
            // counts as one unit at price 0.
            var items = new List<CreateOrderItem>
            {
                new CreateOrderItem { Sku = sku, Name = order.BoughtItemName, Quantity = request.BoughtItem?.Quantity ?? 1, Price = request.BoughtItem?.Price ?? 0 }
            };
            // Extra SIMs are appended as further lines; a null extraSims list throws
            // ArgumentNullException from Select.
            items.AddRange(extraSims.Select(s => new CreateOrderItem { Sku = s.Sku, Name = s.Name, Quantity = s.Quantity, Price = s.Price }));
            // Amount sums unit price times quantity over all lines, e.g. a main item at 100 × 1
            // plus two extra SIMs at 25 × 1 gives 150; the mobile is the client's phone number, so
            // client must not be null here.
            return new CreateOrderRequest
            {
                OrderId = request.AssociatedOrderId,
                Amount = items.Sum(i => i.Price * i.Quantity),
                ShippingNotes = request.ShippingNotes,
                DeliverySlotFrom = request.DeliverySlotFrom,
                DeliverySlotTo = request.DeliverySlotTo,
                Customer = Contact(request.Customer, client, client.PhoneNumber),
                Items = items
            };
        }

        public static CreateOrderRequest FromPickUpFromStore(OtoOrder order, PlaceDeliveryOrderRequest request, Client client, string sku, List<RequestExtraSimItem> extraSims)
        {
            // Builds the full home-delivery payload first, so amount, items and customer match it
            // exactly, then adds the location code.
            var pickUp = FromHomeDelivery(order, request, client, sku, extraSims);
            pickUp.PickupLocationCode = request.PickUpLocationCode;
            return pickUp;
        }

        public static CreateOrderRequest FromShop(OtoOrder order, ShopPlaceDeliveryOrderRequest request, Client client)
        {
            // Unlike the SIM paths, OrderId falls back to the order's OtoOrderId and Amount is
            // taken from the request rather than summed from the items; missing BoughtItems give
            // an empty item list, and each item's Name falls back to its Title.
            return new CreateOrderRequest
            {
                OrderId = request.AssociatedOrderId ?? order.OtoOrderId,
                Amount = request.Amount,
                ShippingNotes = request.ShippingNotes,
                DeliverySlotFrom = request.DeliverySlotFrom,
                DeliverySlotTo = request.DeliverySlotTo,
                Customer = Contact(request.Customer, client, request.PhoneNumber ?? client.PhoneNumber),
                Items = request.BoughtItems?.Select(i => new CreateOrderItem { Sku = i.SKU, Name = i.Name ?? i.Title, Quantity = i.Quantity, Price = i.Price }).ToList() ?? new List<CreateOrderItem>()
            };
        }

        /// <summary>
        /// Name joins and trims first and last name, so a null client gives an empty string; a
        /// non-blank CommunicationEmail wins over Email, and all address fields are null when place
        /// is null.
        /// </summary>
        private static CreateOrderCustomer Contact(OTOCustomer place, Client client, string mobile)
        {
            return new CreateOrderCustomer
            {
                Name = $"{client?.FirstName} {client?.LastName}".Trim(),
                Mobile = mobile,
                Email = !string.IsNullOrWhiteSpace(client?.CommunicationEmail) ? client.CommunicationEmail : client?.Email,
                Address = place?.Address,
                District = place?.District,
                City = place?.City,
                ZipCode = place?.ZipCode,
                Latitude = place?.Latitude,
                Longitude = place?.Longitude
            };
        }
    }
}
