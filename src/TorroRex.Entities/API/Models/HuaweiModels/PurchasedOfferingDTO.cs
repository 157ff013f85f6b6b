namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PurchasedOfferingDTO
    {
        public string OfferingId { get; set; }
    }
}
