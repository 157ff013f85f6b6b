/*
 * Shapes one CDR record for output, keeping its texts as given.
 */
using TorroRex.Entities.Database.Models.BillingServices;

namespace TorroRex.Entities.API.Models.SimUsageModels
{
    public class QueryCDRResponseDTO
    {
        public string ServiceType { get; set; }
        public string OtherServiceNum { get; set; }
        public string StartTime { get; set; }
        public CDRChargeAmount TotalChargeAmount { get; set; }
        public CDRVolumeInfo VolumeInfo { get; set; }

        public QueryCDRResponseDTO(CDRInfo info)
        {
            ServiceType = info.ServiceType;
            OtherServiceNum = info.OtherServiceNum;
            StartTime = info.StartTime;
            // A missing charge or volume object is replaced by a new empty one, so callers can
            // read its members without null checks. A null info throws.
            TotalChargeAmount = info.TotalChargeAmount ?? new CDRChargeAmount();
            VolumeInfo = info.VolumeInfo ?? new CDRVolumeInfo();
        }
    }
}
