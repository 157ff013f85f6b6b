/*
 * Interest with English and Arabic names and images plus audit fields. FromEditModel builds a new
 * interest by running ExtractDetails on an empty instance, so the create and edit paths share one
 * name rule.
 */
using System;
using TorroRex.Entities.API.Models.InterestModels;

namespace TorroRex.Entities.Database.Models
{
    public class Interest
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string ImageEN { get; set; }
        public string ImageAR { get; set; }
        public int? AddedBy { get; set; }
        public DateTime AddedDate { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModifiedDate { get; set; }

        public static Interest FromEditModel(InterestDTO details)
        {
            var interest = new Interest();
            interest.ExtractDetails(details);
            return interest;
        }

        /// <summary>
        /// Trims each incoming name. If the name object or one language is null, the current value
        /// is kept; for a new interest that value is null. For example, English "  Sports " becomes
        /// "Sports", and whitespace-only text becomes an empty string. Images and audit fields are
        /// not touched, and a null details argument throws.
        /// </summary>
        public void ExtractDetails(InterestDTO details)
        {
            NameEN = details.Name?.English?.Trim() ?? NameEN;
            NameAR = details.Name?.Arabic?.Trim() ?? NameAR;
        }
    }
}
