/*
 * Asks to move a line to a new SIM, given the MSISDN, old and new ICCID and an eSIM flag. When
 * built from an order, it takes the MSISDN and new ICCID, sets EsimFlag to "Y" only for
 * SimType.Esim, and leaves OldICCID null.
 */
namespace TorroRex.Entities.API.Models.HuaweiModels
{
    public class ChangeSubSIMRequest
    {
        public string MSISDN { get; set; }
        public string OldICCID { get; set; }
        public string NewICCID { get; set; }
        public string EsimFlag { get; set; }

        public ChangeSubSIMRequest()
        {
        }

        public ChangeSubSIMRequest(TorroRex.Entities.Database.Models.OtoOrder order)
        {
            MSISDN = order.MSISDN;
            NewICCID = order.ICCID;
            EsimFlag = order.SimType == TorroRex.Entities.Enums.SimType.Esim ? "Y" : "N";
        }
    }
}
