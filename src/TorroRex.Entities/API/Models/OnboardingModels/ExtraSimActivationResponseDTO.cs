namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class ExtraSimActivationResponseDTO
    {
    }
}
