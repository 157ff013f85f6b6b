namespace TorroRex.Entities.API.Models.SematiModels.CheckEligibilityService
{
    public class PersonEligibilityResponseDTO
    {
    }
}
