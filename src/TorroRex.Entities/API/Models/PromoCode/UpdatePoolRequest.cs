/*
 * Both fields are nullable, so a caller can send either one alone.
 */
namespace TorroRex.Entities.API.Models.PromoCode
{
    public class UpdatePoolRequest
    {
        public bool? IsActive { get; set; }
        public int? MaxUsageCount { get; set; }
    }
}
