/*
 * Brings two Huawei offering shapes, AvailableOfferingDTO and SupplementaryOfferingDTO, into one
 * DTO holding offering id, name, status and one-time cost. Both constructors copy the same four
 * fields, so a field added here has to be copied in each constructor.
 */
using TorroRex.Entities.API.Models.HuaweiModels;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.Base
{
    public class OfferingDTO
    {
        public string OfferingId { get; set; }
        public string OfferingName { get; set; }
        public OfferingStatus OfferingStatus { get; set; }
        public decimal OneTimeCost { get; set; }

        public OfferingDTO(AvailableOfferingDTO offering)
        {
            OfferingId = offering.OfferingId;
            OfferingName = offering.OfferingName;
            OfferingStatus = offering.OfferingStatus;
            OneTimeCost = offering.OneTimeCost;
        }

        public OfferingDTO(SupplementaryOfferingDTO offering)
        {
            OfferingId = offering.OfferingId;
            OfferingName = offering.OfferingName;
            OfferingStatus = offering.OfferingStatus;
            OneTimeCost = offering.OneTimeCost;
        }
    }
}
