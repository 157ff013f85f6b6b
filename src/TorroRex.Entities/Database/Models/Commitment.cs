/*
 * Commitment option for a plan and number tier, with English and Arabic names and details, a
 * period, fees and audit dates.
 */
using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class Commitment
    {
        public int Id { get; set; }
        public bool IsFree { get; set; }
        public int PlanId { get; set; }
        public NumberTiers NumberTier { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string CommitmentId { get; set; }
        public int CommitmentPeriod { get; set; }
        /// <summary>
        /// Stored apart from IsFree, and nothing in this class keeps the two consistent.
        /// </summary>
        public decimal AdditionalFees { get; set; }
        public string CommitmentDetails { get; set; }
        public string CommitmentDetailsAR { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
