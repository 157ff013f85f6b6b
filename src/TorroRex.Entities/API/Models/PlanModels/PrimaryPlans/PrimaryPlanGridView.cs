/*
 * Flattens a PrimaryPlan into a grid row with both languages' names, payment type, price and a few
 * flags. A null plan yields a row of defaults, with PaymentType Unknown.
 */
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.PlanModels.PrimaryPlans
{
    public class PrimaryPlanGridView
    {
        public int Id { get; set; }
        public string OfferingId { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public string SecondaryPlanOfferingId { get; set; }
        public string DisplayNameEN { get; set; }
        public string DisplayNameAR { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Recomputed from Price on every read, so it follows later changes: 0 or 0.00 gives true,
        /// any other price false.
        /// </summary>
        public bool IsZeroPackage => Price == decimal.Zero;
        public bool IsActive { get; set; }
        public bool IsBlue { get; set; }
        public bool IsNewUserPlan { get; set; }

        /// <summary>
        /// Only the listed fields are copied; validity, benefit and image fields of the plan are
        /// not in the row.
        /// </summary>
        public PrimaryPlanGridView(PrimaryPlan plan)
        {
            Id = plan?.Id ?? 0;
            OfferingId = plan?.OfferingId;
            NameEN = plan?.NameEN;
            NameAR = plan?.NameAR;
            PaymentType = plan?.PaymentType ?? PaymentType.Unknown;
            IsHybrid = plan?.IsHybrid ?? false;
            SecondaryPlanOfferingId = plan?.SecondaryPlanOfferingId;
            DisplayNameEN = plan?.DisplayNameEN;
            DisplayNameAR = plan?.DisplayNameAR;
            Price = plan?.Price ?? 0;
            IsActive = plan?.IsActive ?? false;
            IsBlue = plan?.IsBlue ?? false;
            IsNewUserPlan = plan?.IsNewUserPlan ?? false;
        }
    }
}
