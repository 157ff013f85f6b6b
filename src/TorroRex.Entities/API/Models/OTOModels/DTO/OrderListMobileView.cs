/*
 * Builds one entry of the mobile order list, either from a single stored order or from a group of
 * purchased SIMs that belong to one order.
 */
using System.Collections.Generic;
using System.Linq;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Entities.Extensions;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class OrderListMobileView
    {
        public int OrderId { get; set; }
        public string BoughtItemName { get; set; }
        public OrderStatus? OrderStatus { get; set; }
        public List<SimDTO> Sims { get; set; }

        public OrderListMobileView(OtoOrder order)
        {
            OrderId = order.Id;
            BoughtItemName = order.BoughtItemName;
            // The stored status is translated through MapOtoStatus into the nullable OrderStatus
            // shown to the app.
            OrderStatus = order.Status.MapOtoStatus();
            // A single-order entry holds exactly one SIM, marked as IsPrimarySim, whose Id and
            // OrderId both take the order's Id.
            Sims = new List<SimDTO> { new SimDTO { Id = order.Id, OrderId = order.Id, ClientId = order.ClientId, MSISDN = order.MSISDN, ICCID = order.ICCID, SimType = order.SimType, IsPrimarySim = true } };
        }

        public OrderListMobileView(IEnumerable<PurchasedSim> sims)
        {
            // Order id and item name come from the first SIM, so an empty sequence throws
            // InvalidOperationException; OrderStatus stays null on this path, and each SimDTO is
            // built with its default isPrimary of false, so it reads the extra-SIM fields.
            OrderId = sims.First().OrderId;
            BoughtItemName = sims.First().BoughtItemName;
            Sims = sims.Select(x => new SimDTO(x)).ToList();
        }
    }
}
