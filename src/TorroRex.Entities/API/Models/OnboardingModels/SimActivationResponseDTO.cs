namespace TorroRex.Entities.API.Models.OnboardingModels
{
    public class SimActivationResponseDTO
    {
        public bool? ActivationSuccessfull { get; set; }

        public int OrderId { get; set; }
        public string HuaweiOrderId { get; set; }
    }
}
