namespace TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService
{
    public class CheckEligibilityServiceRequestModel
    {
    }
}
