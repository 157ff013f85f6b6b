namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class RegistrationMobile
    {
        public string ValidateMobileUserInputs { get; set; }
        public string NationalityType { get; set; }
        public string PhoneNumber { get; set; }
        public int NationalityId { get; set; }
        public string Email { get; set; }
        public string OtpCode { get; set; }
        public string Nationality { get; set; }
        public string PaymentType { get; set; }
        public string Password { get; set; }
    }
}
