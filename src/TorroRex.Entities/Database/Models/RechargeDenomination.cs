/*
 * A recharge amount, with its validity described in English and Arabic text.
 */
namespace TorroRex.Entities.Database.Models
{
    public class RechargeDenomination
    {
        public int Id { get; set; }
        public decimal Denomination { get; set; }
        public string ValidityEN { get; set; }
        public string ValidityAR { get; set; }
    }
}
