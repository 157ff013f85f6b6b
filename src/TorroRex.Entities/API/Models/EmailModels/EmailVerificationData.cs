namespace TorroRex.Entities.API.Models.EmailModels
{
    public class EmailVerificationData
    {
        public string Client { get; set; }
        public string OTPCode { get; set; }
    }
}
