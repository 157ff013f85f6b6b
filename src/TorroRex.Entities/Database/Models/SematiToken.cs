/*
 * Stores a Semati token together with its transaction id.
 */
namespace TorroRex.Entities.Database.Models
{
    public class SematiToken
    {
        public int Id { get; set; }
        public string Token { get; set; }
        public string TransactionId { get; set; }
    }
}
