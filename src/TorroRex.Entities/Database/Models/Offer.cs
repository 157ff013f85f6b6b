/*
 * An offer's content in English and Arabic (title, description and body text), an ActiveStatus
 * flag, a teaser image id and audit fields. AddedBy, ModifiedBy and ModifiedDate are nullable, so
 * a row need not have been modified.
 */
using System;

namespace TorroRex.Entities.Database.Models
{
    public class Offer
    {
        public int Id { get; set; }
        public string TitleEN { get; set; }
        public string TitleAR { get; set; }
        public string DescriptionEN { get; set; }
        public string DescriptionAR { get; set; }
        public string ContentEN { get; set; }
        public string ContentAR { get; set; }
        public bool ActiveStatus { get; set; }
        public int TeaserImageId { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }
    }
}
