/*
 * Temporary suspension state: an active flag, an activation fee, a per-day fee, a number of days
 * and the total fees.
 */
namespace TorroRex.Entities.API.Models.LineTempSuspension
{
    public class LineSuspensionStatusDto
    {
        public bool IsActive { get; set; }
        public decimal ActivationFees { get; set; }
        public decimal FeesPerDay { get; set; }
        public int Days { get; set; }
        public decimal TotalFees { get; set; }
    }
}
