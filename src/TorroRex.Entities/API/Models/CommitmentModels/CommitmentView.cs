/*
 * Shapes a commitment grid row into a single-language view with name, details, fee, period and
 * number tier.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.CommitmentModels
{
    public class CommitmentView
    {
        public string CommitmentId { get; set; }
        public int CommitmentPeriod { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public decimal AdditionalFees { get; set; }
        public NumberTiers NumberTier { get; set; }

        public CommitmentView()
        {
        }

        /// <summary>
        /// Arabic picks NameAR and CommitmentDetailsAR; any other language gets NameEN and
        /// CommitmentDetails. Id and CommitmentPeriod are read from properties CommitmentGridView
        /// declares itself.
        /// </summary>
        public CommitmentView(CommitmentGridView commitment, ServiceLanguage language)
        {
            bool arabic = language == ServiceLanguage.Arabic;
            Id = commitment.Id;
            CommitmentId = commitment.CommitmentId;
            CommitmentPeriod = commitment.CommitmentPeriod;
            Name = arabic ? commitment.NameAR : commitment.NameEN;
            Details = arabic ? commitment.CommitmentDetailsAR : commitment.CommitmentDetails;
            AdditionalFees = commitment.AdditionalFees;
            NumberTier = commitment.NumberTier;
        }
    }
}
