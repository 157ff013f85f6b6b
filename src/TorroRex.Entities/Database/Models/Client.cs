using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Client
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HuaweiCustomerId { get; set; }
        public string PaymentType { get; set; }
        public bool IsNewUser { get; set; }
        public DateTime SubscriptionDate { get; set; }
        public string CommunicationEmail { get; set; }
        public int Nationality { get; set; }
        public string NationalityId { get; set; }
        public byte? NationalityType { get; set; }
        public Eligibility Eligibility { get; set; }
        public string FirstNameAR { get; set; }
        public string LastNameAR { get; set; }
        public Guid Guid { get; set; }
        public bool? IsNewPool { get; set; }
        public string HuaweiAccountId { get; set; }
        public TorroRex.Entities.Enums.ServiceLanguage Language { get; set; }
    }
}
