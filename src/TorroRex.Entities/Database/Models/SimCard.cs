/*
 * Maps a SIM's ICCID to its MSISDN under a numeric id.
 */
namespace TorroRex.Entities.Database.Models
{
    public class SimCard
    {
        public int Id { get; set; }
        public string ICCID { get; set; }
        public string MSISDN { get; set; }
    }
}
