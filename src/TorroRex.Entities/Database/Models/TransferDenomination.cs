/*
 * A stored row pairing an integer Id with one decimal denomination amount.
 */
namespace TorroRex.Entities.Database.Models
{
    public class TransferDenomination
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }
    }
}
