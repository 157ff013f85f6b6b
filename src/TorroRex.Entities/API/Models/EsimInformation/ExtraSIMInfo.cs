/*
 * One extra SIM in a SIM info result; ExtraSIM just returns MSISDN.
 */
namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class ExtraSIMInfo
    {
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public int IsESIM { get; set; }
        public string ExtraSIM => MSISDN;
    }
}
