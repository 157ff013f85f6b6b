/*
 * Carries the amount and the English and Arabic validity texts for a new recharge denomination.
 */
namespace TorroRex.Entities.API.Models.RechargeDenominationModels.Requests
{
    public class CreateRechargeDenominationRequest
    {
        public decimal Denomination { get; set; }
        public string ValidityEN { get; set; }
        public string ValidityAR { get; set; }
    }
}
