namespace TorroRex.Entities.API.Models.EarlyAccessCodeModels
{
    public class VerifyPasscodeDTO
    {
        public string VerificationStatus { get; set; }
    }
}
