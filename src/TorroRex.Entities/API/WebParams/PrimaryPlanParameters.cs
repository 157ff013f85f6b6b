/*
 * Primary plan query. IsDeleted starts as false rather than null, unlike the other optional flags.
 */
using TorroRex.Entities.API.WebParams.Base;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.WebParams
{
    public class PrimaryPlanParameters : WebParameters
    {
        public PaymentType? PaymentType { get; set; }
        public bool? IsBlue { get; set; }
        public bool? IsDeleted { get; set; } = false;
    }
}
