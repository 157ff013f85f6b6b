namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimActivationResponseDTO
    {
        public bool? ActivationSuccessfull { get; set; }
    }
}
