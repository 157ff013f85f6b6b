/*
 * Guest lookup status: IsBrireroNumber and IsValid flags, nullable SIM type and replacement order
 * id, primary plan, ICCID and email, all set by assignment.
 */
using TorroRex.Entities.API.Models.PlanModels.Mobile;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class GuestStatusDTO
    {
        public bool IsBrireroNumber { get; set; }
        public bool IsValid { get; set; }
        public SimType? SimType { get; set; }
        public int? SimReplacementOrderId { get; set; }
        public PrimaryPlanMobile PrimaryPlan { get; set; }
        public string ICCID { get; set; }
        public string Email { get; set; }
    }
}
