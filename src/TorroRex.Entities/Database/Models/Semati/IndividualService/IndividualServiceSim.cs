/*
 * One SIM in an individual service request, with its service number, its ICCID and a flag for an
 * eSIM profile.
 */
namespace TorroRex.Entities.Database.Models.Semati.IndividualService
{
    public class IndividualServiceSim
    {
        public string ServiceNumber { get; set; }
        public string ICCID { get; set; }
        public bool IsESimProfile { get; set; }
    }
}
