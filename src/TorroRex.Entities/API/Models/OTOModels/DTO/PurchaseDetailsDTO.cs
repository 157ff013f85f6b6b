namespace TorroRex.Entities.API.Models.OTOModels.DTO
{
    public class PurchaseDetailsDTO
    {
        public string Title { get; set; }
        public int Quantity { get; set; }
        public decimal SubTotalPrice { get; set; }
        public string CoverPhotoUrl { get; set; }
    }
}
