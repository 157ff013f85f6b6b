/*
 * Asks for Count new codes in the batch given by BatchId.
 */
namespace TorroRex.Entities.API.Models.PromoCode
{
    public class GenerateCodesRequest
    {
        public int BatchId { get; set; }
        public int Count { get; set; }
    }
}
