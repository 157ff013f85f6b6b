/*
 * SIM info result for one MSISDN: ICCID, activation code, an int eSIM flag and a list of extra
 * SIMs.
 */
using System.Collections.Generic;

namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class SimInfoResponse
    {
        public int IsESIM { get; set; }
        public List<ExtraSIMInfo> extraSIMs { get; set; }

        public string ICCID { get; set; }

        public string MSISDN { get; set; }
        public string ActivationCode { get; set; }
    }
}
