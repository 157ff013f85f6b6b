namespace TorroRex.Entities.API.Models.EmailModels
{
    public class ForgotPasswordEmailData
    {
        public string Client { get; set; }
        public string OTPCode { get; set; }
    }
}
