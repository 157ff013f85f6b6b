/*
 * A number's current plan offering. ExpiryDate and EffectiveDate are required, while ModifiedDate
 * stays null until a change is made.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class CurrentClientPlan
    {
        public int Id { get; set; }
        public string MSISDN { get; set; }
        public string OfferingId { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public DateTime EffectiveDate { get; set; }
    }
}
