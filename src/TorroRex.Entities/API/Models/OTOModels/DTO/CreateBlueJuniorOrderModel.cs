/*
 * Input for creating a BlueJunior order: the MSISDN, a required primary plan, an optional
 * secondary plan, SIM type and ICCID, a pre-generated order id, and the e-contract id.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class CreateBlueJuniorOrderModel
    {
        public string MSISDN { get; set; }
        public int PrimaryPlanId { get; set; }
        public int? SecondaryPlanId { get; set; }
        public SimType SimType { get; set; }
        public string ICCID { get; set; }
        public string GeneratedOtoOrderId { get; set; }
        public int EContractId { get; set; }
    }
}
