/*
 * A purchased SIM on an order with its MSISDN, ICCID, type and item name, plus one extra SIM's id,
 * MSISDN and ICCID and its nullable type and activation status.
 */
using TorroRex.Entities.Enums;

namespace TorroRex.Entities.Database.Models
{
    public class PurchasedSim
    {
        public int OrderId { get; set; }
        public string MSISDN { get; set; }
        public string ICCID { get; set; }
        public SimType SimType { get; set; }
        public string BoughtItemName { get; set; }
        public int ExtraSimId { get; set; }
        public string ExtraSimMSISDN { get; set; }
        public string ExtraSimICCID { get; set; }
        public SimType? ExtraSimType { get; set; }
        public SimActivationStatus? ExtraSimActivationStatus { get; set; }
    }
}
