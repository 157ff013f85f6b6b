namespace TorroRex.Entities.Database.Models
{
    public class RedeemedBenefit
    {
        public int Id { get; set; }
        public int BenefitId { get; set; }
        public string PromoCode { get; set; }
    }
}
