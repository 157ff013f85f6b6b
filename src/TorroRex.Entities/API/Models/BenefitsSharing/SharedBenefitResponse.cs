/*
 * Returns a stored shared-benefit row with the same fields as the request plus its Id.
 */
using TorroRex.Entities.Database.Models;

namespace TorroRex.Entities.API.Models.BenefitsSharing
{
    public class SharedBenefitResponse
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string PlanName { get; set; }
        public double LocalMinutes { get; set; }
        public double Data { get; set; }
        public double SMS { get; set; }
        public double SocialMedia { get; set; }
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Copies every field of the stored row one to one, IsDeleted included, so deleted rows
        /// come back marked as deleted rather than hidden.
        /// </summary>
        public SharedBenefitResponse(SharedBenefits benefit)
        {
            Id = benefit.Id;
            OfferingId = benefit.OfferingId;
            PlanName = benefit.PlanName;
            LocalMinutes = benefit.LocalMinutes;
            Data = benefit.Data;
            SMS = benefit.SMS;
            SocialMedia = benefit.SocialMedia;
            IsDeleted = benefit.IsDeleted;
        }
    }
}
