/*
 * Flattens a SIM info result into one response, taking MSISDN from the argument rather than from
 * the result.
 */
namespace TorroRex.Entities.API.Models.EsimInformation
{
    public class EsimInformationResponse
    {
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public bool IsESIM { get; set; }
        public string ActivationCode { get; set; }

        public EsimInformationResponse(SimInfoResponse sim, string msisdn)
        {
            MSISDN = msisdn;
            ICCID = sim?.ICCID;
            // Only an int value of 1 means eSIM; a null sim gives false here and null strings for
            // ICCID and ActivationCode.
            IsESIM = sim?.IsESIM == 1;
            ActivationCode = sim?.ActivationCode;
        }
    }
}
