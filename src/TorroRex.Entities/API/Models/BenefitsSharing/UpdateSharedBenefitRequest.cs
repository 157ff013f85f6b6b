/*
 * Has the same fields as SharedBenefitRequest, plus the Id of the row to change.
 */
namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class UpdateSharedBenefitRequest : SharedBenefitRequest
    {
        public int Id { get; set; }
    }
}
