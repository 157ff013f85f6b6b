/*
 * Transfer request: product SKU code, value to send and target account number.
 */
namespace TorroRex.Entities.API.Models.DingModels
{
    public class CreateTransactionRequestDto
    {
        public string SkuCode { get; set; }
        public decimal SendValue { get; set; }
        public string AccountNumber { get; set; }
    }
}
