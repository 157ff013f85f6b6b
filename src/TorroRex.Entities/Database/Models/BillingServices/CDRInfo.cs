/*
 * One call record: the service type, the other number, the start time as a string, the charge and
 * the volume.
 */
namespace TorroRex.Entities.Database.Models.BillingServices
{
    public class CDRInfo
    {
        public string ServiceType { get; set; }
        public string OtherServiceNum { get; set; }
        public string StartTime { get; set; }
        public CDRChargeAmount TotalChargeAmount { get; set; }
        public CDRVolumeInfo VolumeInfo { get; set; }
    }
}
