/*
 * Pairs a national id with a phone number, together with an added time, a transaction id, a status
 * message and a nullable StatusCode, so a row may carry no code.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class MobileVerification
    {
        public int Id { get; set; }
        public DateTime AddedDate { get; set; }
        public string NationalId { get; set; }
        public string PhoneNumber { get; set; }
        public int? StatusCode { get; set; }
        public string StatusMessage { get; set; }
        public string TransactionId { get; set; }
    }
}
