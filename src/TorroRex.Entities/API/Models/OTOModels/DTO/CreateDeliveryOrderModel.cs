using TorroRex.Entities.API.Models.OTOModels.RequestModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CreateDeliveryOrderModel
    {
        public string MSISDN { get; set; }
        public int PrimaryPlanId { get; set; }
        public int? SecondaryPlanId { get; set; }
        public SimType SimType { get; set; }
        public PickupType DeliveryType { get; set; }
        public RequestCustomer Customer { get; set; }
    }
}
