namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimReplacementActivationRequest
    {
    }
}
