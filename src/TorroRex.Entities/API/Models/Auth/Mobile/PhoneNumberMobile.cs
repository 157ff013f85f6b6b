namespace TorroRex.Entities.API.Models.Auth.Mobile
{
    public class PhoneNumberMobile
    {
        public string PhoneNumber { get; set; }
        public string ActionType { get; set; }
        public string SecondaryOfferingId { get; set; }
        public string PrimaryPhoneNumber { get; set; }
        public decimal TransferredBalance { get; set; }
        public string TransfereePhoneNumber { get; set; }
        public string Benefits { get; set; }
        public string PromoCode { get; set; }
        public string PrimaryOfferingId { get; set; }
        public string AutoPaymentPhoneNumber { get; set; }
    }
}
