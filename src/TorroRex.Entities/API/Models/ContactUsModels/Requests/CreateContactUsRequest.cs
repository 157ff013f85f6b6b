namespace TorroRex.Entities.API.Models.ContactUsModels.Requests
{
    public class CreateContactUsRequest
    {
        public bool IsValid { get; set; }
        public string Query { get; set; }
        public string Subject { get; set; }
        public string GuestName { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNumber { get; set; }
    }
}
