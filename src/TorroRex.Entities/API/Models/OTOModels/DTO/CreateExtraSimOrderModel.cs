/*
 * Input for an extra-SIM order: the main number and plan, how the SIM reaches the customer,
 * contact and delivery details, and an optional list of additional data SIMs, each with its own
 * type and MSISDN. StoreId is nullable, so it can be left unset.
 */
using System.Collections.Generic;
using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CreateExtraSimOrderModel
    {
        public string MSISDN { get; set; }
        public int PrimaryPlanId { get; set; }
        public SimType SimType { get; set; }
        public PickupType DeliveryType { get; set; }
        public RequestCustomer Customer { get; set; }
        public DeliveryOrderDetails Details { get; set; }
        public int? StoreId { get; set; }
        public string ItemToBeDeliveredName { get; set; }
        public string EsimEmail { get; set; }
        public List<ExtraDataSimRequest> ExtraDataSims { get; set; }
    }
}
