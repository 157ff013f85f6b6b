/*
 * Has the same fields as the create request, plus the Id that picks which existing denomination to
 * change.
 */
namespace TorroRex.Entities.API.Models.RechargeDenominationModels.Requests
{
    public class UpdateRechargeDenominationRequest
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }
        public string ValidityEN { get; set; }
        public string ValidityAR { get; set; }
    }
}
