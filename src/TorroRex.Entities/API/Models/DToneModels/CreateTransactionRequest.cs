/*
 * App request naming a product, its price and the mobile number to credit.
 */
namespace TorroRex.Entities.API.Models.DToneModels
{
    public class CreateTransactionRequest
    {
        public long ProductId { get; set; }
        public decimal ProductPrice { get; set; }
        public string MobileNumber { get; set; }
    }
}
