using System;
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.BenefitModels
{
    public class BenefitWithAttachmentsDetails
    {
        public BenefitModel BenefitEN { get; set; }
        public BenefitModel BenefitAR { get; set; }
        public BenefitType Type { get; set; }
        public int? GameConfigurationId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EventDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsIndefinite { get; set; }
        public int? AvailableQuantity { get; set; }
    }
}
