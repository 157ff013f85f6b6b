using System;

namespace TorroRex.Entities.Database.Models
{
    public class CurrentClientPlan
    {
        public int Id { get; set; }
        public string PhoneNumber { get; set; }
        public string OfferingId { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpiryDate { get; set; }
    }
}
