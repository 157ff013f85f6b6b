/*
 * Shareable allowances for an offering, with local minutes, data, SMS and social media held as
 * doubles. It also has a plan name, a deletion flag, and nullable ids and dates recording who
 * added or changed the row.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class SharedBenefits
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string PlanName { get; set; }
        public double LocalMinutes { get; set; }
        public double Data { get; set; }
        public double SMS { get; set; }
        public double SocialMedia { get; set; }
        public bool IsDeleted { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
