/*
 * The volume used by a call record, and its unit as an integer code.
 */
namespace TorroRex.Entities.Database.Models.BillingServices
{
    public class CDRVolumeInfo
    {
        public long ActualVolume { get; set; }
        public int MeasureUnit { get; set; }
    }
}
