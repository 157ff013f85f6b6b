/*
 * Holds the three strings returned for a picked profile: ICCID, IMSI and activation code.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class PickESimResponseBody
    {
        public string ICCID { get; set; }

        public string IMSI { get; set; }

        public string ActivationCode { get; set; }
    }
}
