/*
 * Describes one SIM by service number, ICCID and eSIM flag. The three-argument constructor stores
 * its id argument as ServiceNumber.
 */
namespace TorroRex.Entities.API.Models.SematiModels.IndividualService
{
    public class SimInfo
    {
        public string ServiceNumber { get; set; }
        public string ICCID { get; set; }
        public bool IsEsim { get; set; }

        public SimInfo()
        {
        }

        public SimInfo(string id, string iccid, bool isESimProfile)
        {
            ServiceNumber = id;
            ICCID = iccid;
            IsEsim = isESimProfile;
        }
    }
}
