using System;
using TorroRex.Common.Exceptions;
using TorroRex.Entities.Enums;
namespace TorroRex.Entities.Database.Models
{
    public class Benefit
    {
        public int Id { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public bool IsActive { get; set; }

        public BenefitType Type { get; set; }

        public BenefitStatus Status { get; set; }

        public string DescriptionEN { get; set; }

        public string DescriptionAR { get; set; }

        public decimal? Price { get; set; }

        public bool? IsLimitedToOneUser { get; set; }

        public bool IsRandomWinnerSelection { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool IsDeleted { get; set; }

        public int? GameConfigurationId { get; set; }

        public bool IsRandomSelection()
        {
            return IsRandomWinnerSelection;
        }

        public void ValidateForRedeemBenefit()
        {
            if (IsDeleted || Status != BenefitStatus.Active || StartDate > DateTime.UtcNow || (EndDate != null && EndDate <= DateTime.UtcNow))
            {
                throw new KSAException(KSAExceptionCode.Benefit.Benefit_NotAvailable);
            }
        }
    }
}
