/*
 * Pairs an MSISDN with a nullable SIM type; it can be built empty or from both values directly.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class ExtraSimDto
    {
        public string MSISDN { get; set; }
        public SimType? SimType { get; set; }

        public ExtraSimDto()
        {
        }

        public ExtraSimDto(string msisdn, SimType? simType)
        {
            MSISDN = msisdn;
            SimType = simType;
        }
    }
}
