namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class SharedBenefitRequest
    {
    }
}
