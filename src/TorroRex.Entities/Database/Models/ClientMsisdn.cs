/*
 * Phone number linked to a client by ClientId, with its subscriber status, payment type and SIM
 * type. The SIM type is nullable, and the type held before a replacement is kept separately.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class ClientMsisdn
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string PhoneNumber { get; set; }
        public SubscriberStatus SubscriberStatus { get; set; }
        public PaymentType PaymentType { get; set; }
        public SimType? SimType { get; set; }

        public string referralcode { get; set; }

        public DateTime AddedDate { get; set; }
        public SimType? SimTypeBeforeReplacement { get; set; }
    }
}
