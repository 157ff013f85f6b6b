/*
 * Records a client's refund request with its amount and reason. IsApproved is a nullable bool, so
 * it has three states: null, true and false. The modification date and modifier id are nullable as
 * well.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class RefundRequest
    {
        public int Id { get; set; }
        public int ClientId { get; set; }
        public string Msisdn { get; set; }
        public decimal Amount { get; set; }
        public string Reason { get; set; }
        public bool IsValid { get; set; }
        public bool? IsApproved { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public int? ModifiedBy { get; set; }
    }
}
