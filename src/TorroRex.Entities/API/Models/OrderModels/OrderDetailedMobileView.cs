/*
 * Assembles an order's detail screen for mobile clients. The order id, status and delivery type
 * come from the OtoOrder, while the plan, address, store, price summary and SIM list are built by
 * the caller and stored exactly as passed. The raw OTO status is translated through the
 * MapOtoStatus extension into the OrderStatus clients see.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OrderSummaryModels;
using TorroRex.Entities.API.Models.OTOModels.DTO;
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions;

namespace TorroRex.Entities.API.Models.OrderModels
{
    public class OrderDetailedMobileView
    {
        public string OrderId { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public PickupType DeliveryType { get; set; }
        public PrimaryPlanMobile Plan { get; set; }
        public AddressDto Address { get; set; }
        public StoreDto Store { get; set; }
        public OrderSummaryResponse PriceSummary { get; set; }
        public List<SimDTO> Sims { get; set; }

        public OrderDetailedMobileView(OtoOrder order, PrimaryPlanMobile plan, AddressDto address, StoreDto store, OrderSummaryResponse priceSummary, List<SimDTO> sims)
        {
            OrderId = order.OtoOrderId;
            // Mapping here means clients receive OrderStatus values rather than the stored OTO
            // status type, so the two can differ in meaning and range.
            OrderStatus = order.Status.MapOtoStatus();
            DeliveryType = order.DeliveryType;
            Plan = plan;
            Address = address;
            Store = store;
            PriceSummary = priceSummary;
            Sims = sims;
        }
    }
}
