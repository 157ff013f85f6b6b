/*
 * Pairs an ICCID with an MSISDN.
 */
namespace TorroRex.Entities.API.Models
{
    public class SimCardInfoModel
    {
        public string ICCID { get; set; }
        public string MSISDN { get; set; }
    }
}
