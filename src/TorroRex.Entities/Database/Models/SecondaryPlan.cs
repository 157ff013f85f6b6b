namespace TorroRex.Entities.Database.Models
{
    public class SecondaryPlan
    {
        public string OfferingId { get; set; }
        public string Comment2EN { get; set; }
        public string Comment1AR { get; set; }
        public string Comment2AR { get; set; }
        public string Comment1EN { get; set; }
        public string DisplayNameAR { get; set; }
        public string DisplayNameEN { get; set; }
        public string ValidityPeriod { get; set; }
        public string AdditionalBenefitAR { get; set; }
        public string AdditionalBenefitEN { get; set; }
        public TorroRex.Entities.Enums.ValidityPeriodType? ValidityPeriodType { get; set; }
        public decimal Price { get; set; }
        public int Id { get; set; }
        public string OfferingName { get; set; }
        public TorroRex.Entities.Enums.Plan.PlanType PlanType { get; set; }
        public bool SendInitialBalance { get; set; }
        public bool IsHilalPlan { get; set; }

        public decimal OldPrice { get; set; }

        public bool HasDiscount { get; set; }

        public TorroRex.Entities.Enums.PaymentType PaymentType { get; set; }

        public string DataAllEN { get; set; }

        public string DataAllAR { get; set; }

        public string DataSocialEN { get; set; }

        public string DataSocialAR { get; set; }

        public string VoiceOnNetEN { get; set; }

        public string VoiceOnNetAR { get; set; }

        public string SMSAmountEN { get; set; }

        public string SMSAmountAR { get; set; }

        public string GigaCoinsEN { get; set; }

        public string GigaCoinsAR { get; set; }

        public string VoiceInternationalEN { get; set; }

        public string VoiceInternationalAR { get; set; }

        public string VoiceOffNetEN { get; set; }
        public string VoiceOffNetAR { get; set; }
    }
}
