using System;

namespace TorroRex.Entities.Database.Models
{
    public class Client
    {
        public Guid Guid { get; set; }
        public string FromRegistrationInputs { get; set; }
        public int Id { get; set; }
        public string Nationality { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string HuaweiCustomerId { get; set; }
        public string PaymentType { get; set; }
        public string FromHuaweiCustomerInfo { get; set; }
        public bool IsNewPool { get; set; }
        public int NationalityId { get; set; }
        public string NationalityType { get; set; }
        public string Eligibility { get; set; }
        public bool IsNewUser { get; set; }
        public DateTime SubscriptionDate { get; set; }
        public string CommunicationEmail { get; set; }
    }
}
