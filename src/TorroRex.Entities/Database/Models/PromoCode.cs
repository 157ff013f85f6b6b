/*
 * One code string with the integer BatchId of its batch.
 */
namespace TorroRex.Entities.Database.Models
{
    public class PromoCode
    {
        public int Id { get; set; }
        public int BatchId { get; set; }
        public string Code { get; set; }
    }
}
