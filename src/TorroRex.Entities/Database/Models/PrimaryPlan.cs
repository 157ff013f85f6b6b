namespace TorroRex.Entities.Database.Models
{
    public class PrimaryPlan
    {
        public string OfferingId { get; set; }
        public TorroRex.Entities.Enums.PaymentType PaymentType { get; set; }
        public bool IsHybrid { get; set; }
        public string DisplayNameAR { get; set; }
        public string DisplayNameEN { get; set; }
        public string MonthlyValidity { get; set; }
        public string ValidityPeriodTextAR { get; set; }
        public string ValidityPeriodTextEN { get; set; }
        public string ValidityPeriod { get; set; }
        public decimal Price { get; set; }
        public int Id { get; set; }
        public TorroRex.Entities.Enums.NumberTiers DefaultVanityLevel { get; set; }
        public bool IsNewUserPlan { get; set; }
        public bool SendInitialBalance { get; set; }
        public decimal CreditLimit { get; set; }
        public bool IsBlue { get; set; }
        public int AllowedJuniorCount { get; set; }
        public bool IsJuniorPlan { get; set; }
        public bool IsDataPlan { get; set; }
        public bool IsMultiSimPlan { get; set; }
        public bool IsGuestPlan { get; set; }
        public string NameEN { get; set; }
        public string NameAR { get; set; }
        public string SecondaryPlanOfferingId { get; set; }
        public string SuppofferId { get; set; }
        public bool HasUnlimitedData { get; set; }
        public bool HasESim { get; set; }
        public decimal ESimPrice { get; set; }
        public bool IsRealHybrid { get; set; }

        public int CRMOfferingId { get; set; }

        public int FreeSimCount { get; set; }

        public bool IsZeroPackage { get; set; }

        public decimal OldPrice { get; set; }

        public bool HasDiscount { get; set; }

        public string DataAllEN { get; set; }
        public string DataAllAR { get; set; }
        public string DataSocialEN { get; set; }
        public string DataSocialAR { get; set; }
        public string VoiceOnNetEN { get; set; }
        public string VoiceOnNetAR { get; set; }
        public string VoiceOffNetEN { get; set; }
        public string VoiceOffNetAR { get; set; }
        public string SMSAmountEN { get; set; }
        public string SMSAmountAR { get; set; }
        public string GigaCoinsEN { get; set; }
        public string GigaCoinsAR { get; set; }
        public string VoiceInternationalEN { get; set; }
        public string VoiceInternationalAR { get; set; }
        public decimal MonthlyCost { get; set; }
    }
}
